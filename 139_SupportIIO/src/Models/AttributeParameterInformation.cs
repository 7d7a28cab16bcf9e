/*
 * Pairs an attribute name with a device parameter and an optional channel name, and holds a
 * changeable active value for it; a null or empty channel name marks the attribute as belonging to
 * the device rather than to a channel.
 */
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace Support.IIO.Models
{
    public class AttributeParameterInformation
    {
        private IDeviceParameter deviceParameter;
        private string attributeName;
        private object activeValue;
        private bool isDeviceAttribute;
        private string channelName;

        public AttributeParameterInformation(string attributeName, IDeviceParameter deviceParameter, string channelName = "")
        {
            this.deviceParameter = deviceParameter;
            this.attributeName = attributeName;
            this.channelName = channelName;
            // Worked out once here; ChannelName's private setter is never called in this class, so
            // the flag stays in step with the channel name.
            this.isDeviceAttribute = string.IsNullOrEmpty(this.channelName);
        }

        public IDeviceParameter DeviceParameter
        {
            get => deviceParameter;
            private set => deviceParameter = value;
        }

        public string AttributeName
        {
            get => attributeName;
            private set => attributeName = value;
        }        

        /// <summary>
        /// The only member with a public setter; it starts as null because the constructor does not
        /// set it.
        /// </summary>
        public object ActiveValue
        {
            get => activeValue;
            set => activeValue = value;
        }        

        public bool IsDeviceAttribute
        {
            get => isDeviceAttribute;
            private set => isDeviceAttribute = value;
        }

        public string ChannelName 
        { 
            get => channelName; 
            private set => channelName = value; 
        }
    }   

}
