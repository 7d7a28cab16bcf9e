/*
 * Describes one device of a context by its ID, name, attributes and channels; ContextInfo holds a
 * list of these.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DortaTor.Csa.WCFServiceUtility.InfoObjects
{
    [DataContract(Name = "Device", Namespace = "DortaTor.Csa.IIOWCFServerHelper")]
    public class DeviceInfo
    {
        [DataMember(Order = 0)]
        public string ID { get; set; }

        [DataMember(Order = 1)]
        public string Name { get; set; }

        /// <summary>
        /// As in ChannelInfo, these list defaults are not applied when a deserialized message lacks
        /// the member.
        /// </summary>
        [DataMember(Order = 2)]
        public List<AttributeInfo> AttributesInfo { get; set; } = new List<AttributeInfo>();

        [DataMember(Order = 3)]
        public List<ChannelInfo> ChannelsInfo { get; set; } = new List<ChannelInfo>();
    }
}
