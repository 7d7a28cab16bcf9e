/*
 * A boolean virtual parameter that acts as a button for an IIO attribute parameter: setting it to
 * true writes the wrapped parameter's current value to the device through Sync.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using System;

namespace Support.IIO.Models
{
    public class IIOAttributeButtonParameter : VirtualParameter<bool>
    {
        IIOAttributeParameter actualParameter;

        /// <summary>
        /// The id drops the "virtual-parameter-" prefix and appends "_button", so
        /// "virtual-parameter-scale" becomes "scale_button".
        /// </summary>
        public IIOAttributeButtonParameter(IIOAttributeParameter iioParameter) : base($"{iioParameter.Name}_button", $"{iioParameter.UniqueId.Replace("virtual-parameter-", string.Empty)}_button", false)
        {
            actualParameter = iioParameter;
            DataChanged += WriteTrigger;
        }

        public override void SetToDefault()
        {
                //Nothing to do
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DataChanged -= WriteTrigger;
            }
            base.Dispose(disposing);
        }

        void WriteTrigger(object sender, DeviceDataChangedEventArgs args)
        {
            if (Data)
            {
                actualParameter.Sync();
            }
        }
    }
}
