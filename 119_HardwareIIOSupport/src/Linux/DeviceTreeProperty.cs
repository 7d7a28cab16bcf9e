using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hardware.IIOSupport.Linux
{
    /// <summary>
    /// A class that represents a device tree property
    /// </summary>
    public class DeviceTreeProperty : VirtualParameter<string>
    {
        /// <summary>
        /// Which property in a node is to be editted
        /// </summary>
        public DeviceTreeProperty(string nodeName, string propertyName, string friendlyName,
                                  DtPropertyTypes propertyType, Dictionary<string, string> valueFriendlyNames)
            : base(propertyName, $"virtual-parameter-{propertyName.Replace(',', '_')}",
                    getDefaultValue(valueFriendlyNames))
        {
            NodeName = nodeName;
            FriendlyNameLookup = valueFriendlyNames;
            FriendlyName = friendlyName;
            PropertyType = propertyType;

            // Drop down list of the named values
            if (FriendlyNameLookup.AnyOrDefault())
            {
                // Named values become combo entries, with each dictionary key as the stored value
                // and its friendly name as the label.
                validator = new VirtualEnumerationValidator<string>(
                    FriendlyNameLookup.Select(n => new EnumerationElement<string>(n.Value, n.Key)));
                widget = Widgets.Combo;
            }
            // Text box
            else
            {
                // Without named values, any text is accepted in a text box.
                validator = new EmptyValidator<string>();
                widget = Widgets.TextBox;
            }
        }

        /// <summary>
        /// This overload sets the property type to Hex.
        /// </summary>
        public DeviceTreeProperty(string nodeName, string propertyName, string friendlyName,
                                Dictionary<string, string> valueFriendlyNames)
            : this(nodeName, propertyName, friendlyName, DtPropertyTypes.Hex, valueFriendlyNames)
        { }

        /// <summary>
        /// With no friendly names, the default value is the empty string and a text box is used.
        /// </summary>
        public DeviceTreeProperty(string nodeName, string propertyName, string friendlyName,
                                DtPropertyTypes propertyType)
            : this(nodeName, propertyName, friendlyName, propertyType, null)
        { }

        /// <summary>
        /// Assumption is that any string property is a hex value
        /// </summary>
        public DeviceTreeProperty(string nodeName, string propertyName, string friendlyName)
            : this(nodeName, propertyName, friendlyName, null)
        { }

        #region Attributes

        /// <summary>
        /// Validator for the value
        /// </summary>
        public override IValidator<string> Validator => validator;
        /// <summary>
        /// Set only by the constructor, which picks the validator that matches the widget.
        /// </summary>
        private IValidator<string> validator;

        /// <summary>
        /// Whether the property is visible in the board view
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// The widget used to edit the property in the UI
        /// </summary>
        public Widgets Widget => widget;
        /// <summary>
        /// Combo when friendly names are supplied, TextBox otherwise.
        /// </summary>
        private Widgets widget;

        /// <summary>
        /// How to parse the dt property once read
        /// </summary>
        public DtPropertyTypes PropertyType { get; set; }

        /// <summary>
        /// The dt node the property belongs to
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        /// An easier to read name (ex: "LED 3 ON Duty cycle" vs "raldaren,led3-duty-pct")
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// The value of a property (if specified as an enum and has a name)
        /// </summary>
        public string ValueFriendlyName => FriendlyNameLookup != null && Data != null && FriendlyNameLookup.TryGetValue(Data, out var name) ? name : null;

        /// <summary>
        /// Tables of friendly names indexed by the property's contents. This is used to specify
        /// an option menu in the UI
        /// </summary>
        public Dictionary<string, string> FriendlyNameLookup { get; set; }

        /// <summary>
        /// Default value lambda based on dictionary (if present)
        /// </summary>
        private static Func<Dictionary<string, string>, string> getDefaultValue = friendlyNames =>
        {
            // A null or empty table gives an empty default. This runs in the base constructor
            // call, before FriendlyNameLookup is assigned.
            if (friendlyNames == null || !friendlyNames.Any())
            {
                return string.Empty;
            }

            // The first entry in the dictionary's enumeration order becomes the default value.
            return friendlyNames.FirstOrDefault().Key;
        };

        #endregion
    }
}
