/*
 * Root of the description returned in ControllerInformationResponse, holding the board name, a
 * description, the devices and the context attributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DortaTor.Csa.WCFServiceUtility.InfoObjects
{
    [DataContract(Name = "Context", Namespace = "DortaTor.Csa.IIOWCFServerHelper")]
    public class ContextInfo
    {
        [DataMember(Order = 0)]
        public string Description { get; set; }

        [DataMember(Order = 1)]
        public List<DeviceInfo> DevicesInfo { get; set; } = new List<DeviceInfo>();

        [DataMember(Order = 2)]
        public string ControllerBoardName { get; set; }

        /// <summary>
        /// Unlike the device and channel attribute lists, context attributes form a
        /// string-to-string map, so each key appears at most once.
        /// </summary>
        [DataMember(Order = 3)]
        public Dictionary<string, string> AttributesInfo { get; set; } = new Dictionary<string, string>();
    }
}
