/*
 * Describes one channel of a device, giving its identity, Output flag, attributes, sample
 * DataFormat and Index; DeviceInfo holds a list of these.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DortaTor.Csa.WCFServiceUtility.InfoObjects
{
    [DataContract(Name = "Channel", Namespace = "DortaTor.Csa.IIOWCFServerHelper")]
    public class ChannelInfo
    {
        [DataMember(Order = 0)]
        public string ID { get; set; }

        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public bool Output { get; set; }

        /// <summary>
        /// The initializer only runs for objects built with new; deserialization skips it, so this
        /// list stays null if the member is absent from the message.
        /// </summary>
        [DataMember(Order = 3)]
        public List<AttributeInfo> AttributesInfo { get; set; } = new List<AttributeInfo>();

        [DataMember(Order = 4)]
        public DataFormat DataFormat { get; set; }

        [DataMember(Order = 5)]
        public long Index { get; set; }
    }
}
