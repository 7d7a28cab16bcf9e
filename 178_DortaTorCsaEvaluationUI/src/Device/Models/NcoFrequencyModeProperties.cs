/*
 * Holds editable frequency mode settings for a device view: a mode, a frequency source chosen from
 * a list, and whether the phase can be edited. Instances are built either from a name and integer
 * value or from an XML element. Serialize and Deserialize round-trip them as a FrequencyMode
 * element matched by that integer. The choice list starts with two fixed entries followed by names
 * supplied through DeviceParameters, and changes raise property notifications, including for the
 * derived Is... flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    public class NcoFrequencyModeProperties : ViewModelBase
    {
        private string frequencyChoice;

        private readonly List<string> frequencyChoices = new List<string>() { "User Input", "0 Hz" };

        private bool isPhaseEditable = true;

        private NcoFrequencyModeProperties.ModeEnum mode = NcoFrequencyModeProperties.ModeEnum.Normal;

        public NcoFrequencyModeProperties(string name, int value)
        {
            this.Name = name;
            this.Value = value;
        }

        public NcoFrequencyModeProperties(XElement info)
        {
            this.Name = info.AttributeValue("Name", string.Empty);
            // Value is read before Deserialize runs so that Deserialize's check against the
            // element's Value attribute passes for this same element.
            this.Value = info.AttributeValue("Value", this.Value);
            this.Deserialize(info);
        }

        public string Name { get; private set; }

        public int Value { get; private set; }

        public IEnumerable<NcoFrequencyModeProperties.ModeEnum> Modes
        {
            get
            {
                return Enum.GetValues(typeof(NcoFrequencyModeProperties.ModeEnum)).Cast<NcoFrequencyModeProperties.ModeEnum>();
            }
        }

        public NcoFrequencyModeProperties.ModeEnum Mode
        {
            get => this.mode;
            set
            {
                this.mode = value;
                this.OnPropertyChanged(nameof(Mode));
                this.OnPropertyChanged(nameof(IsPassthroughMode));
                this.OnPropertyChanged(nameof(IsTestMode));
                this.OnPropertyChanged(nameof(IsNormalMode));
                // Phase editing is turned on only in Normal mode, and switching to Passthrough or
                // Test turns it off.
                this.IsPhaseEditable = value == NcoFrequencyModeProperties.ModeEnum.Normal;
            }
        }

        public bool IsPassthroughMode => this.mode == NcoFrequencyModeProperties.ModeEnum.Passthrough;

        public bool IsTestMode => this.mode == NcoFrequencyModeProperties.ModeEnum.Test;

        public bool IsNormalMode => this.mode == NcoFrequencyModeProperties.ModeEnum.Normal;

        /// <summary>
        /// True only when the selected entry is the first one, "User Input". A null or unlisted
        /// choice gives an index of -1 and therefore false.
        /// </summary>
        public bool IsFrequencyEditable => this.frequencyChoices.IndexOf(this.frequencyChoice) == 0;

        public bool IsPhaseEditable
        {
            get => this.isPhaseEditable;
            set
            {
                this.isPhaseEditable = value;
                this.OnPropertyChanged(nameof (IsPhaseEditable));
            }
        }

        public IEnumerable<string> FrequencyChoices => frequencyChoices;

        public string FrequencyChoice
        {
            get => this.frequencyChoice;
            set
            {
                this.frequencyChoice = value;
                this.OnPropertyChanged(nameof (FrequencyChoice));
                this.OnPropertyChanged(nameof (IsFrequencyEditable));
            }
        }

        internal IEnumerable<IDeviceParameter> DeviceParameters
        {
            set
            {
                // Removes every entry after the two fixed ones, then appends the names of the
                // given parameters, sorted by name and excluding those whose UniqueId is
                // "virtual-parameter-". A null value leaves only the fixed entries.
                this.frequencyChoices.Skip<string>(2).ToList<string>().ForEach(c => this.frequencyChoices.Remove(c));
                if (value != null)
                    this.frequencyChoices.AddRange(value.Where<IDeviceParameter>(p => p.UniqueId != "virtual-parameter-").Select<IDeviceParameter, string>(p => p.Name).OrderBy<string, string>(n => n));
                this.OnPropertyChanged(nameof (FrequencyChoices));
            }
        }

        public XElement Serialize()
        {
            XElement xelement = new XElement((XName) "FrequencyMode");
            xelement.SetAttributeValue((XName) "Name", Name);
            xelement.SetAttributeValue((XName) "Value", Value);
            xelement.SetAttributeValue((XName) "Mode", Mode);
            // In Passthrough mode the frequency choice is written as an empty string.
            xelement.SetAttributeValue((XName) "FrequencyChoice", this.Mode != NcoFrequencyModeProperties.ModeEnum.Passthrough ? FrequencyChoice : string.Empty);
            xelement.SetAttributeValue((XName) "IsPhaseEditable", IsPhaseEditable);
            return xelement;
        }

        public void Deserialize(XElement xml)
        {
            // The element is ignored when it is null, is not named FrequencyMode, or has a Value
            // attribute different from this instance's Value. A missing Value attribute falls back
            // to the current Value and so matches.
            if (xml == null || xml.Name != (XName) "FrequencyMode" || this.Value != xml.AttributeValue<int>("Value", this.Value))
                return;
            this.Value = xml.AttributeValue<int>("Value", this.Value);
            this.FrequencyChoice = xml.AttributeValue<string>("FrequencyChoice", string.Empty);
            this.IsPhaseEditable = xml.AttributeValue<bool>("IsPhaseEditable", false);
            XAttribute xattribute = xml.Attribute((XName) "Mode");
            if (xattribute == null)
                return;
            // This writes the field directly, so no change notifications fire and IsPhaseEditable
            // keeps the value read above instead of being derived from the mode. If the text does
            // not parse, TryParse sets mode to the default value, Passthrough.
            Enum.TryParse<NcoFrequencyModeProperties.ModeEnum>(xattribute.Value, out this.mode);
        }

        public enum ModeEnum
        {
            Passthrough = 0,
            Test = 1,
            Normal = 9,
        }
    }
}
