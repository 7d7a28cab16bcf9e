using System;
using System.Collections.ObjectModel;
using System.Windows;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block that the user lays out freely: texts and shapes (its items) and the control of one
    /// device parameter, which a click on a text toggles at run time when the parameter is a bool; a
    /// click elsewhere toggles the block's enabled state.
    /// </summary>
    public class CustomBlock : EnableStateOnClickBlockBase
    {
        private DeviceParameterViewModel viewModel;

        public CustomBlock()
        {
            this.DisplayName = "Custom Block";
            this.EnforceFrequencyRange = false;
            this.ParameterProperty = this.AddProperty("Parameter", string.Empty);
        }

        public override string BlockCategory => "Common Blocks";

        public override string Description => "A block laid out freely, that shows and sets a device parameter";

        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        public override double DefaultWidth => (double)Application.Current.FindResource("largeBlockWidth");

        public override Type PropertiesEditorType => typeof(GenericWithLabelPropertiesEditor);

        /// <summary>
        /// Gets the property that names the device parameter the block controls.
        /// </summary>
        public BlockProperty<string> ParameterProperty { get; }

        /// <summary>
        /// Gets the texts and shapes of the block, each where the user put it.
        /// </summary>
        public ObservableCollection<CustomContentItem> Items { get; } = new ObservableCollection<CustomContentItem>();

        /// <summary>
        /// Gets the view model of the bound device parameter; null while unbound.
        /// </summary>
        public DeviceParameterViewModel ViewModel
        {
            get => this.viewModel;
            private set => this.SetPropertyValue(ref this.viewModel, value);
        }

        protected override void PropertyBindingChanged(BlockProperty blockProperty)
        {
            if (ReferenceEquals(blockProperty, this.ParameterProperty))
            {
                this.CreateViewModel();
            }

            base.PropertyBindingChanged(blockProperty);
        }

        protected override void OnDeviceChanged()
        {
            base.OnDeviceChanged();
            this.CreateViewModel();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ViewModel?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void CreateViewModel()
        {
            var parameter = this.ParameterProperty.BindToDeviceParameter;
            this.ViewModel?.Dispose();
            this.ViewModel = parameter == null
                ? null
                : DeviceParameterVmFactory.CreateDeviceParameterViewModel(Device, parameter, this.Mediator);
        }
    }

    /// <summary>
    /// A text or shape of a custom block, at a place the user can move it to.
    /// </summary>
    public class CustomContentItem : ViewModelBase
    {
        private double x;
        private double y;
        private string content;

        public double X
        {
            get => this.x;
            set => this.SetPropertyValue(ref this.x, value);
        }

        public double Y
        {
            get => this.y;
            set => this.SetPropertyValue(ref this.y, value);
        }

        public string Content
        {
            get => this.content;
            set => this.SetPropertyValue(ref this.content, value);
        }
    }
}
