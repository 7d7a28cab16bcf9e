using System;
using System.Windows;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors.DataConverters;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Divides the input frequency by a property value (default 2). With the default, a 100 MHz
    /// input gives 50 MHz.
    /// </summary>
    public class MultipleInputsBlock : EditModeOnClickBlockBase

    {
        private readonly BlockProperty<decimal> valueProperty;
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;

        public MultipleInputsBlock()
        {
            this.DisplayName = "Multiple Inputs Block";
            inputSignalPort = this.AddPort("Input", BlockPortDirection.Input, 0, (double)0.5).AddDigitalData(true);
            outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1, (double)0.5).AddDigitalData(true);
            valueProperty = this.AddProperty<decimal>("ValueProperty", 2m);
        }

        /// <summary>
        /// Gets a string that provides the category that classifies the control.
        /// </summary>
        public override string BlockCategory
        {
            get { return "Containers and Connectors"; }
        }

        /// <summary>
        /// Gets a string that provides a description of the control.
        /// </summary>
        public override string Description
        {
            get { return "Multiple inputs into a data bus."; }
        }

        /// <summary>
        /// Gets the preferred height of the block.
        /// </summary>
        public override double DefaultHeight
        {
            get { return (double)Application.Current.FindResource("largeBlockHeight"); }
        }

        /// <summary>
        /// Gets the preferred width of the block.
        /// </summary>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("mediumBlockWidth"); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the PropertiesEditor.
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(MultipleInputsPropertiesEditor); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the RuntimeEditor.
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }
        
        public BlockProperty<decimal> ValueProperty
        {
            get
            {
                return valueProperty;
            }
        }
        public BlockPort InputSignalPort
        {
            get { return this.inputSignalPort; }
        }

        public BlockPort OutputSignalPort
        {
            get { return this.outputSignalPort; }
        }

        protected override void DoCalculateOutputs()
        {
            // When disabled, the output is forced to zero and the tooltip is cleared.
            if (!IsEnabled)
            {
                outputSignalPort.ClockData.Frequency = decimal.Zero;
                ToolTip = null;
            }
           else
            {
                // A zero divisor would throw DivideByZeroException on decimal. In that case the
                // output keeps whatever frequency it last had, while the tooltip still shows it.
                if (valueProperty.Data != decimal.Zero)
                {
                    outputSignalPort.ClockData.Frequency = InputSignalPort.ClockData.Frequency / valueProperty.Data;
                }
                ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                    "Input signal = {0}".FormatCurrent(InputSignalPort.ClockData.Frequency.ToFrequencyString()),
                    "Output signal = {0}".FormatCurrent(OutputSignalPort.ClockData.Frequency.ToFrequencyString()));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The property is created and owned by this block, so it is disposed here and only on
            // explicit disposal.
            if (disposing)
            {
                valueProperty.Dispose();
            }

            base.Dispose(disposing);
        }

    }
}
