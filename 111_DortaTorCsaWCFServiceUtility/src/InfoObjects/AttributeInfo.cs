/*
 * Names one attribute of a device or channel together with a FileName; ChannelInfo and DeviceInfo
 * each hold a list of these.
 */
using System;
using System.Runtime.Serialization;

namespace DortaTor.Csa.WCFServiceUtility.InfoObjects
{
    [DataContract(Name = "Attribute", Namespace = "DortaTor.Csa.IIOWCFServerHelper")]
    public class AttributeInfo
    {
        [DataMember(Order = 0)]
        public string FileName { get; set; }

        [DataMember(Order = 1)]
        public string Name { get; set; }
    }
}
