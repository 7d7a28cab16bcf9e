using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// A sub-device of the sequence a device view steps through; a bool parameter of the device can
    /// hide it.
    /// </summary>
    public class SubDeviceSequenceItem : ViewModelBase
    {
        private string subDeviceId;
        private string visibilityParameterId;
        private string label;
        private IDeviceParameter<bool> visibilityParameter;

        public SubDeviceSequenceItem(string subDeviceId, string visibilityParameterId)
        {
            this.subDeviceId = subDeviceId;
            this.visibilityParameterId = visibilityParameterId;
        }

        public string SubDeviceId
        {
            get => this.subDeviceId;
            set => this.SetPropertyValue(ref this.subDeviceId, value);
        }

        /// <summary>
        /// Gets or sets the text that names the sub-device in the navigation; the sub-device id when not set.
        /// </summary>
        public string Label
        {
            get => string.IsNullOrEmpty(this.label) ? this.subDeviceId : this.label;
            set => this.SetPropertyValue(ref this.label, value);
        }

        public string VisibilityParameterId
        {
            get => this.visibilityParameterId;
            set => this.SetPropertyValue(ref this.visibilityParameterId, value);
        }

        /// <summary>
        /// Gets whether the sub-device is in the sequence: always, or while its parameter is true.
        /// </summary>
        public bool IsVisible => this.visibilityParameter == null || this.visibilityParameter.Data;

        public void SetVisibilityParameter(IDeviceParameter<bool> parameter)
        {
            if (this.visibilityParameter != null)
            {
                this.visibilityParameter.DataChanged -= this.OnParameterDataChanged;
            }

            this.visibilityParameter = parameter;
            if (parameter != null)
            {
                parameter.DataChanged += this.OnParameterDataChanged;
            }

            this.OnPropertyChanged(nameof(this.IsVisible));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.SetVisibilityParameter(null);
            }

            base.Dispose(disposing);
        }

        private void OnParameterDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.IsVisible));
        }
    }
}
