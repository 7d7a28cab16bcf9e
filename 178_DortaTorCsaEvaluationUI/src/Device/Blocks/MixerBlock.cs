/*
 * Models a frequency mixer block with a signal input at the left edge, an output at the right
 * edge, and a local-oscillator input centred on the top or bottom edge. For up-conversion the
 * output frequency is the sum of the signal and local-oscillator frequencies. For any other
 * direction it is their absolute difference. Changing LocalOscillatorPortPosition rebuilds the
 * local-oscillator port on the new edge, and changing ConversionDirection recalculates the output
 * straight away. Both settings are saved as attributes and come back with defaults of Above and
 * UpConvert when they are missing.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Block that implements a symbol similar to a mixer.
    /// </summary>
    public sealed class MixerBlock : Block
    {
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;
        /// <summary>
        /// Not readonly, because SetLocalOscillatorPortPosition replaces it with a new port; it is
        /// null only until the constructor's call.
        /// </summary>
        private BlockPort inputLocalOscillatorPort;
        private VerticalPosition localOscillatorPortPosition;
        private MixerConversionDirection conversionDirection;

        public MixerBlock()
        {
            this.DisplayName = "Mixer";
            this.inputSignalPort =
                this.AddPort("SignalInput", BlockPortDirection.Input, 0, (double)0.5).AddDigitalData(true);
            this.outputSignalPort =
                this.AddPort("SignalOutput", BlockPortDirection.Output, 1, (double)0.5).AddDigitalData(true);

            // Must run in the constructor so that inputLocalOscillatorPort exists before
            // DoCalculateOutputs dereferences it.
            this.SetLocalOscillatorPortPosition(VerticalPosition.Above);
        }

        /// <summary>
        /// Gets a string that provides the category that classifies the control.
        /// </summary>
        public override string BlockCategory
        {
            get { return "Signal Processing Components"; }
        }

        /// <summary>
        /// Gets a string that provides a description of the control.
        /// </summary>
        public override string Description
        {
            get { return "A block that adds or subtracts the local oscillator input frequency from the signal input frequency"; }
        }

        /// <summary>
        /// Gets the preferred height of the block.
        /// </summary>
        public override double DefaultHeight
        {
            get {
                return 30;
            }
        }

        /// <summary>
        /// Gets the preferred width of the block.
        /// </summary>
        public override double DefaultWidth
        {
            get {
                return 30;
            }
            
        }

        /// <summary>
        /// Gets the type of the editor to be used as the PropertiesEditor.
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(Editors.MixerPropertiesEditor); }
        }

        /// <summary>
        /// Gets the type of the editor to be used as the RuntimeEditor.
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        public BlockPort InputSignalPort
        {
            get { return this.inputSignalPort; }
        }
        

        public BlockPort InputLocalOscillatorPort
        {
            get { return this.inputLocalOscillatorPort; }
        }

        public BlockPort OutputSignalPort
        {
            get { return this.outputSignalPort; }
        }

        public VerticalPosition LocalOscillatorPortPosition
        {
            get { return this.localOscillatorPortPosition; }
            set
            {
                this.localOscillatorPortPosition = value;
                // Even setting the same value removes the port and adds a new one, so code holding
                // the old InputLocalOscillatorPort object should read the property again.
                this.SetLocalOscillatorPortPosition(value);
                this.OnPropertyChanged("LocalOscillatorPortPosition");
            }
        }
        
        public MixerConversionDirection ConversionDirection
        {
            get { return this.conversionDirection; } 
            set {
                this.conversionDirection = value;
                // Recalculates before notifying, so listeners see the new output frequency.
                this.CalculateOutputs();
                this.OnPropertyChanged("ConversionDirection");
            }
        }

        protected override void DoCalculateOutputs()
        {
            // For a signal of 100 and a local oscillator of 30, the sum is 130 and the difference
            // is 70; with a local oscillator of 150 the difference is |100 - 150| = 50, and Abs
            // keeps it non-negative.
            decimal loFrequency = inputSignalPort.ClockData.Frequency + inputLocalOscillatorPort.ClockData.Frequency;
            decimal hiFrequency = Math.Abs(inputSignalPort.ClockData.Frequency - inputLocalOscillatorPort.ClockData.Frequency);
            // UpConvert takes the sum; every other direction takes the difference.
            outputSignalPort.ClockData.Frequency = ConversionDirection == MixerConversionDirection.UpConvert ? loFrequency : hiFrequency;
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("LocalOscillatorPortPosition", this.LocalOscillatorPortPosition);
                info.SetAttributeValue("ConversionDirection", this.ConversionDirection);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Deserialization Exception")]
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Position is applied first, so the direction setter's recalculation runs with the
                // rebuilt port in place; missing attributes fall back to Above and UpConvert.
                this.LocalOscillatorPortPosition = info.AttributeValue("LocalOscillatorPortPosition", VerticalPosition.Above);
                this.ConversionDirection = info.AttributeValue("ConversionDirection", MixerConversionDirection.UpConvert);
            }
        }

        private void SetLocalOscillatorPortPosition(VerticalPosition verticalPosition)
        {
            // On the constructor's first call there is no port to remove yet.
            if (this.inputLocalOscillatorPort != null)
            {
                this.RemovePort(this.inputLocalOscillatorPort);
            }
            // Above puts the port on the top edge (0); any other position puts it on the bottom
            // edge (1), always centred horizontally at 0.5.
            double yFactor = verticalPosition == VerticalPosition.Above ? 0 : 1;
            this.inputLocalOscillatorPort = this.AddPort("LocalOscillatorInput", BlockPortDirection.Input, (double)0.5, yFactor).AddDigitalData(true);
        }

    }
}
