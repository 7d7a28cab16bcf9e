/*
 * Converts a sub-device to and from a "SubDevice" XML element whose only content is a Name
 * attribute. DeSerializeNode reads back the element shape that SerializeNode writes.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// A generic "Device" node.
    /// </summary>
    [XmlRoot(ElementName = "Device",
        DataType          = "DefaultSubDevice",
        Namespace         = "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
    public class DefaultSubDevice : SubDeviceBase
    {
        public override XElement SerializeNode( )
        {
            var propertyNode = new XElement("SubDevice");
            propertyNode.SetAttributeValue( "Name", Name );

            return propertyNode;
        }

        public override void DeSerializeNode( XElement info )
        {
            // Any element with another name is ignored, so Name keeps its current value.
            if( info.Name != "SubDevice" )
                return;
            var name = info.AttributeValue( "Name", string.Empty );
            Name = name;
        }
    }
}
