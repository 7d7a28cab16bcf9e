using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class NcoBlock : Block
    {
        #region Private fields

        private readonly BlockPort inputI;
        private readonly BlockPort inputQ;
        private readonly BlockPort outputI;
        private readonly BlockPort outputQ;
        private readonly BlockProperty<Decimal> samplingFrequencyProperty;
        private readonly BlockProperty<Int32> intermediateFrequencyModeProperty;
        private readonly BlockProperty<Int32> mixerModeProperty;
        private readonly BlockProperty<Decimal> ncoPhaseProperty;
        private readonly BlockProperty<Decimal> ncoFrequencyProperty;
        /// <summary>
        /// Built either from saved XML in DeserializeBlockInformation or from the bound enumeration
        /// validator in PropertyBindingChanged. It stays null until one of those runs.
        /// </summary>
        private List<NcoFrequencyModeProperties> intermediateFrequencyModeProperties;
        private NcoFrequencyModeProperties currentModeProperties;
        /// <summary>
        /// Kept from deserialization so that PropertyBindingChanged can apply each mode's saved
        /// settings when it rebuilds the list.
        /// </summary>
        private XElement intermediateFrequencyModePropertyInfo;
        private VirtualParameter<decimal> frequencyDeviceParameter;
        /// <summary>
        /// Holds the editable frequency while the IF mode property changes, so it can be written
        /// back once the new mode is chosen.
        /// </summary>
        private Decimal userInputFrequency;
        /// <summary>
        /// Last value given to NcoFrequency or synced from ncoFrequencyProperty. The getter returns
        /// it only in an editable mode.
        /// </summary>
        private Decimal ncoFrequency;
        /// <summary>
        /// Sign applied to NcoFrequency in DoCalculateOutputs: 1 adds it to the input centre
        /// frequency, and -1 subtracts it.
        /// </summary>
        private int mixDirection = 1;
        #endregion

        #region Constructor

        public NcoBlock()
        {
            DisplayName = "NCO Block";
            samplingFrequencyProperty = AddProperty<decimal>("Sampling Frequency", 0);
            intermediateFrequencyModeProperty = AddProperty<int>("IF Mode", 0);
            mixerModeProperty = AddProperty<int>("Mixer Mode", 0);
            ncoPhaseProperty = AddProperty<decimal>("NCO Phase", 0);
            ncoFrequencyProperty = AddProperty<decimal>("NCO Frequency", 0);

            inputI = AddPort("InputI", BlockPortDirection.Input, 0.0, 0.14).AddDigitalData(true);
            inputQ = AddPort("InputQ", BlockPortDirection.Input, 0.0, 0.86).AddDigitalData(true);
            outputI = AddPort("OutputI", BlockPortDirection.Output, 1.0, 0.14).AddDigitalData(true);
            outputQ = AddPort("OutputQ", BlockPortDirection.Output, 1.0, 0.86).AddDigitalData(true);
        }

        #endregion
        #region Public properties

        public override string BlockCategory { get { return "Signal Processing Components"; } }

        public override string Description { get { return "A numeric oscillator that generates a clock signal"; } }

        public override double DefaultHeight { get { return 100; } }

        public override double DefaultWidth { get { return 100; } }

        public override Type PropertiesEditorType { get { return typeof(NcoBlockPropertiesEditor); } }

        public override Type RuntimeEditorType { get { return typeof(NcoBlockRuntimeEditor); } }

        public BlockPort InputI { get { return inputI; } }

        public BlockPort InputQ { get { return inputQ; } }

        public BlockPort OutputI { get { return outputI; } }

        public BlockPort OutputQ { get { return outputQ; } }

        public BlockProperty<decimal> SamplingFrequencyProperty { get { return samplingFrequencyProperty; } }

        public BlockProperty<int> IntermediateFrequencyModeProperty { get { return intermediateFrequencyModeProperty; } }

        public BlockProperty<int> MixerModeProperty { get { return mixerModeProperty; } }

        public BlockProperty<decimal> NcoPhaseProperty { get { return ncoPhaseProperty; } }

        public BlockProperty<decimal> NcoFrequencyProperty { get { return ncoFrequencyProperty; } }

        public IEnumerable IntermediateFrequencyModeProperties
        {
            get
            {
                // Exposes a read-only wrapper so callers cannot change the list, and returns null
                // while no mode list exists.
                return intermediateFrequencyModeProperties == null ? null : intermediateFrequencyModeProperties.AsReadOnly();
            }
        }

        public NcoFrequencyModeProperties CurrentMode
        {
            get { return currentModeProperties; }
            set { currentModeProperties = value; }
        }

        public decimal NcoFrequency
        {
            get
            {
                // Resolution order: no mode or a passthrough mode gives 0, an editable mode gives
                // the stored user value, and otherwise the device parameter named by the mode's
                // FrequencyChoice supplies it.
                if (CurrentMode == null || CurrentMode.IsPassthroughMode)
                {
                    return 0;
                }
                if (CurrentMode.IsFrequencyEditable)
                {
                    return ncoFrequency;
                }
                if (intermediateFrequencyModeProperty.AvailableDeviceParameters == null)
                {
                    return 0;
                }
                // Takes the first available device parameter whose Name equals FrequencyChoice.
                // The as cast gives null when that parameter is not a decimal parameter, which
                // then falls through to 0.
                var parameter = (from p in intermediateFrequencyModeProperty.AvailableDeviceParameters
                                 where p.Value.Name == CurrentMode.FrequencyChoice
                                 select p.Value).FirstOrDefault() as IDeviceParameter<decimal>;
                if (parameter == null)
                {
                    return 0;
                }
                return parameter.Data;
            }
            set
            {
                //Keep track of the user choice.
                ncoFrequency = value;
                // The value is always remembered but reaches ncoFrequencyProperty only in an
                // editable mode. A fixed mode therefore leaves the property untouched while the
                // field keeps the last entry.
                if ((CurrentMode != null) && CurrentMode.IsFrequencyEditable)
                {
                    ncoFrequencyProperty.Data = value;
                    OnPropertyChanged("NcoFrequencyProperty");
                }
                OnPropertyChanged("NcoFrequency");
            }
        }

        public decimal NcoPhase
        {
            get
            {
                return ncoPhaseProperty.Data;
            }
            set
            {
                // Earlier validation errors for NcoPhase are cleared before the new value is
                // stored.
                Validation.ClearErrors(() => NcoPhase);
                ncoPhaseProperty.Data = value;
                OnPropertyChanged("NcoPhaseProperty");
            }
        }

        public int MixDirection
        {
            get { return mixDirection; }
            set { mixDirection = value; OnPropertyChanged("MixDirection"); }
        }

        public IEnumerable MixDirections
        {
            get
            {
                // Yields value and text pairs for the two directions. The values match the
                // multipliers applied to NcoFrequency in DoCalculateOutputs.
                yield return new { Value = 1, Text = "Mix frequency up" };
                yield return new { Value = -1, Text = "Mix frequency down" };
            }
        }

        #endregion
        #region Private methods

        protected override void DoCalculateOutputs()
        {
            ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines();

            // A disabled block leaves its outputs untouched, apart from the tooltip refresh above.
            if (IsEnabled)
            {
                //Copy input to output as that is the default behavior.
                outputI.CopyData(inputI);
                outputQ.CopyData(inputQ);

                // Test mode replaces the copied centre frequency with NcoFrequency itself, while
                // other non-passthrough modes shift it. With no mode the shift is 0, because
                // NcoFrequency returns 0 then. Example: input centre 100, NcoFrequency 20 and
                // MixDirection -1 give 100 + (-20) = 80 on both outputs.
                if ((CurrentMode != null) && CurrentMode.IsTestMode)
                {
                    outputI.SignalData.CenterFrequency = NcoFrequency;
                    outputQ.SignalData.CenterFrequency = NcoFrequency;
                }
                else if ((CurrentMode == null) || !CurrentMode.IsPassthroughMode)
                {
                    //Modify AFE center frequency
                    var ncoFrequency = MixDirection * NcoFrequency;
                    outputI.SignalData.CenterFrequency = inputI.SignalData.CenterFrequency + ncoFrequency;
                    outputQ.SignalData.CenterFrequency = inputQ.SignalData.CenterFrequency + ncoFrequency;
                }
            }
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("MixDirection", MixDirection);
                // The FrequencyModes element is always added, empty when no mode list exists, so
                // deserialization finds it and rebuilds an empty list.
                var xmodes = new XElement("FrequencyModes");
                if (intermediateFrequencyModeProperties != null)
                {
                    intermediateFrequencyModeProperties.ForEach(p => xmodes.Add(p.Serialize()));
                }
                info.Add(xmodes);
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The current MixDirection is the fallback, so a missing attribute leaves the
                // direction unchanged.
                MixDirection = info.AttributeValue("MixDirection", MixDirection);
                intermediateFrequencyModePropertyInfo = info.Element("FrequencyModes");
                if (intermediateFrequencyModePropertyInfo != null)
                {
                    // Modes are rebuilt directly from the saved FrequencyMode elements and the
                    // first becomes current. The saved element is also kept for
                    // PropertyBindingChanged.
                    intermediateFrequencyModeProperties = new List<NcoFrequencyModeProperties>();
                    foreach (var p in intermediateFrequencyModePropertyInfo.Elements("FrequencyMode"))
                    {
                        intermediateFrequencyModeProperties.Add(new NcoFrequencyModeProperties(p));
                    }
                    CurrentMode = intermediateFrequencyModeProperties.FirstOrDefault();
                }
            }
        }

        protected override void PropertyValueChanged(BlockProperty blockProperty)
        {
            if (Equals(blockProperty, intermediateFrequencyModeProperty))
            {
                // When the mode changes in edit mode from an editable mode, the current entry is
                // saved first. After the new mode is picked, it is written back through the
                // NcoFrequency setter, which also pushes it into ncoFrequencyProperty if the new
                // mode is editable.
                if (IsInEditMode && (CurrentMode != null) && CurrentMode.IsFrequencyEditable)
                {
                    //Save user input
                    userInputFrequency = ncoFrequency;
                }
                if (intermediateFrequencyModeProperties == null)
                {
                    CurrentMode = null;
                }
                else
                {
                    // The new current mode is the one whose Value equals the property's data. If
                    // none matches, CurrentMode is null and NcoFrequency returns 0.
                    CurrentMode = intermediateFrequencyModeProperties.FirstOrDefault(p => p.Value == intermediateFrequencyModeProperty.Data);
                }
                if (IsInEditMode && (CurrentMode != null) && CurrentMode.IsFrequencyEditable)
                {
                    //Restore user input
                    NcoFrequency = userInputFrequency;
                }
                else
                {
                    // Otherwise listeners are told that NcoFrequency changed, since the getter may
                    // now resolve through a different mode.
                    OnPropertyChanged("NcoFrequency");
                }
            }
            else if (Equals(blockProperty, ncoFrequencyProperty))
            {
                // Errors from the previous value are cleared and the field is synced with the
                // property. Any error the property reports is then attached to NcoFrequency so it
                // appears on that value.
                Validation.ClearErrors(this, "NcoFrequency");
                ncoFrequency = ncoFrequencyProperty.Data;
                OnPropertyChanged("NcoFrequency");
                if (blockProperty.HasError || !string.IsNullOrEmpty(blockProperty.Error))
                {
                    Validation.AddError(() => NcoFrequency, ValidationMessageCode.None, blockProperty.Error);
                }
            }
            // The base handling runs after the block's own handling, for every property.
            base.PropertyValueChanged(blockProperty);
        }

        /// <summary>
        /// Create a list of properties for the frequency modes.
        /// </summary>
        protected override void PropertyBindingChanged(BlockProperty blockProperty)
        {
            // Runs only for the IF mode property while it is bound to a device parameter. The list
            // is reset and rebuilt from the bound parameter's enumeration validator.
            if (Equals(blockProperty, intermediateFrequencyModeProperty) && (intermediateFrequencyModeProperty.BindToDeviceParameter != null))
            {
                intermediateFrequencyModeProperties = null;
                if (intermediateFrequencyModeProperty.BindToDeviceParameter.Validator is EnumerationValidator<int> enumValidator)
                {
                    // Every mode shares the same array of decimal virtual parameters taken from
                    // the IF mode property's available parameters.
                    var parameters = intermediateFrequencyModeProperty.AvailableDeviceParameters.Select(x => x.Value).OfType<VirtualParameter<decimal>>().ToArray();
                    foreach (var element in enumValidator.Elements)
                    {
                        var modeprops = new NcoFrequencyModeProperties(element.DisplayName, element.Value) { DeviceParameters = parameters };

                        //Deserialize if we have the info.
                        if (intermediateFrequencyModePropertyInfo != null)
                        {
                            // Saved settings are matched by their Value attribute, using -1 for
                            // elements that lack it, and each mode takes the first matching
                            // element.
                            var info = intermediateFrequencyModePropertyInfo.Elements().ToList().FirstOrDefault(e => e.AttributeValue("Value", -1) == modeprops.Value);
                            if (info != null)
                            {
                                modeprops.Deserialize(info);
                            }
                        }

                        // The list is created only when the first element arrives. A validator
                        // with no elements, or one that is not an enumeration validator, leaves it
                        // null.
                        intermediateFrequencyModeProperties = intermediateFrequencyModeProperties ?? new List<NcoFrequencyModeProperties>();
                        intermediateFrequencyModeProperties.Add(modeprops);
                    }
                }
                // Raised even when the list stays null, so bound views refresh either way.
                OnPropertyChanged("IntermediateFrequencyModeProperties");
            }
            base.PropertyBindingChanged(blockProperty);
        }

        private void FrequencyDeviceParameterDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            // Copies the device parameter's value through the NcoFrequency setter, then
            // recalculates the outputs so the new frequency reaches them at once.
            NcoFrequency = frequencyDeviceParameter.Data;
            CalculateOutputs();
        }

        #endregion
    }
}
