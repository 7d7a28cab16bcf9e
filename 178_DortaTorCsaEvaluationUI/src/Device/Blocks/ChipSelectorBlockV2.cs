using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.UI.Controls;

using static DortaTor.Csa.RuntimeEnvironment;
using static DortaTor.Csa.StringExtensions;
using static DortaTor.Csa.XmlExtensions;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Version 2 Chip Selector Block that allows access to multiple ports and has different style options.
    /// </summary>
    public class ChipSelectorBlockV2 : ChipSelectorBlock
    {
        /// <summary>
        /// Collection of available styles based on ChipStyleOption enum.
        /// </summary>
        private static readonly Dictionary<ChipStyleOption, Style> StyleOptions =
            new Dictionary<ChipStyleOption, Style>
            {
                {ChipStyleOption.Primary, Application.Current.TryFindResource("PrimaryChipStyle") as Style},
                {ChipStyleOption.Secondary, Application.Current.TryFindResource("SecondaryChipSelectableStyle") as Style},
                {ChipStyleOption.SecondaryNonSelectable, Application.Current.TryFindResource("SecondaryChipNotSelectableStyle") as Style}
            };

        /// <summary>
        /// Collection of available primary colored images, order defined by SelectableImage enum.
        /// </summary>
        private static readonly List<ImageSource> PrimaryImageOptions = new List<ImageSource>
        {
            Application.Current.TryFindResource("RaldarenLogoSmall") as ImageSource,
            Application.Current.TryFindResource("Sensor_active_24x24") as ImageSource,
            Application.Current.TryFindResource("ADC_active_24x24") as ImageSource,
            Application.Current.TryFindResource("Amp_active_24x24") as ImageSource,
            Application.Current.TryFindResource("Clock_active_24x24") as ImageSource,
            Application.Current.TryFindResource("DAC_active_24x24") as ImageSource,
            Application.Current.TryFindResource("FilterCheck_active_24x24") as ImageSource,
            Application.Current.TryFindResource("PLL_active_24x24") as ImageSource
        };

        /// <summary>
        /// Collection of available secondary (small) colored images, order defined by SelectableImage enum.
        /// </summary>
        private static readonly List<ImageSource> SecondaryImageOptions = new List<ImageSource>
        {
            Application.Current.TryFindResource("RaldarenLogoSmall") as ImageSource,
            Application.Current.TryFindResource("Sensor_active_16x16") as ImageSource,
            Application.Current.TryFindResource("ADC_active_16x16") as ImageSource,
            Application.Current.TryFindResource("Amp_active_16x16") as ImageSource,
            Application.Current.TryFindResource("Clock_active_16x16") as ImageSource,
            Application.Current.TryFindResource("DAC_active_16x16") as ImageSource,
            Application.Current.TryFindResource("FilterCheck_active_16x16") as ImageSource,
            Application.Current.TryFindResource("PLL_active_16x16") as ImageSource
        };

        /// <summary>
        /// Indicates whether the block is using a primary style option or secondary
        /// </summary>
        private bool isPrimary = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipSelectorBlockV2" /> class.
        /// </summary>
        public ChipSelectorBlockV2()
        {
            // The style and image tables used by ButtonStyle and ButtonImage are filled once, when
            // the type is first used. A resource that is not found is stored as null.
            DisplayName = "Chip";
            // The add and remove commands can always execute; no state disables them.
            addInputCommand = new Command(o => true, (o) =>
            { AddCustomPort(BlockPortDirection.Input); });
            addOutputCommand = new Command(o => true, (o) =>
            { AddCustomPort(BlockPortDirection.Output); });
            removePortCommand = new Command(o => true, (o) => { RemoveCustomPort(o as BlockPort); });
        }

        #region Commands

        /// <summary>
        /// Command to add an input port to the block.
        /// </summary>
        private readonly ICommand addInputCommand;

        /// <summary>
        /// Command to add an output port to the block.
        /// </summary>
        private readonly ICommand addOutputCommand;

        /// <summary>
        /// Command to remove a port from the block.
        /// </summary>
        private readonly ICommand removePortCommand;

        #endregion Commands

        #region Properties

        /// <summary>
        /// Gets the add input command.
        /// </summary>
        public ICommand AddInputCommand => addInputCommand;

        /// <summary>
        /// Gets the add output command.
        /// </summary>
        public ICommand AddOutputCommand => addOutputCommand;

        /// <summary>
        /// Gets the remove port command.
        /// </summary>
        public ICommand RemovePortCommand => removePortCommand;

        /// <summary>
        /// Specify the properties editor type if the block has an editor.
        /// </summary>
        /// <value>The properties editor type.</value>
        public override Type PropertiesEditorType => typeof(ChipSelectorBlockV2PropertiesEditor);

        /// <summary>
        /// Gets the block category name.
        /// </summary>
        public override string BlockCategory => "Board Components";

        /// <summary>
        /// Gets the block category description.
        /// </summary>
        public override string Description => "A representation of a chip";

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value>The default height.</value>
        public override double DefaultHeight => 80.0;

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>The default width.</value>
        public override double DefaultWidth => 80.0;

        /// <summary>
        /// Gets the button style.
        /// </summary>
        /// <value>The button style.</value>
        public Style ButtonStyle => StyleOptions[Style];

        /// <summary>
        /// Gets the button image.
        /// </summary>
        /// <value>The button image.</value>
        public ImageSource ButtonImage => IsPrimary ? PrimaryImageOptions[(int)Image] : SecondaryImageOptions[(int)Image];

        /// <summary>
        /// Gets a value indicating whether the block is primary block.
        /// </summary>
        public bool IsPrimary
        {
            get => isPrimary;

            private set
            {
                // ButtonImage picks the 24x24 or 16x16 list from IsPrimary, so both notifications
                // are needed when it changes. Setting the same value raises nothing.
                if (isPrimary != value)
                {
                    isPrimary = value;
                    OnPropertyChanged(nameof(ButtonImage));
                    OnPropertyChanged(nameof(IsPrimary));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is runtime mode].
        /// </summary>
        /// <value><c>true</c> if [is runtime mode]; otherwise, <c>false</c>.</value>
        public bool IsRuntimeMode => IsAceRunning;

        /// <summary>
        /// Gets the output ports of the block.
        /// </summary>
        public ReadOnlyCollection<BlockPort> OutputPorts => Ports.Where(p => p.Direction == BlockPortDirection.Output).ToList().AsReadOnly();

        /// <summary>
        /// Gets the input ports of the block.
        /// </summary>
        public ReadOnlyCollection<BlockPort> InputPorts => Ports.Where(p => p.Direction == BlockPortDirection.Input).ToList().AsReadOnly();

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the opens dialog property.
        /// </summary>
        /// <param name="isDoubleClick">Indicates if the block was double clicked.</param>
        public override void RuntimeClicked(bool isDoubleClick)
        {
            // Clicks are passed on only at runtime, and never for the SecondaryNonSelectable
            // style.
            if (IsRuntimeMode && Style != ChipStyleOption.SecondaryNonSelectable)
            {
                base.RuntimeClicked(isDoubleClick);
            }
        }

        /// <summary>
        /// Add custom port to the block of direction input or output.
        /// </summary>
        /// <param name="direction">The direction. Input or output</param>
        public void AddCustomPort(BlockPortDirection direction)
        {
            // New ports start at the block centre (0.5, 0.5) and are named after their direction
            // with an index starting at 1, for example "Input1", "Output1".
            AddCustomPort(NewUniquePortName(direction.ToString(), 1), direction, 0.5, 0.5);
        }

        /// <summary>
        /// Add custom port to block of direction input or output <see cref="BlockPortDirection"/>
        /// </summary>
        /// <param name="name">The name of the port.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void AddCustomPort(string name, BlockPortDirection direction, double x, double y)
        {
            //Create Ports
            AddPort(NewUniquePortName(name), direction, x, y)
                .AddAnalogData(false)
                .AddDigitalData(false)
                .AddClockData(false);

            // Only the collection matching the new port's direction is refreshed. OutputPorts and
            // InputPorts are rebuilt from Ports on every read.
            if (direction == BlockPortDirection.Input)
            {
                OnPropertyChanged(nameof(InputPorts));
            }
            else
            {
                OnPropertyChanged(nameof(OutputPorts));
            }
        }

        /// <summary>
        /// Remove custom port from block
        /// </summary>
        /// <param name="port">The port.</param>
        public void RemoveCustomPort(BlockPort port)
        {
            // The command parameter is cast with 'as', so a non-port parameter reaches RemovePort
            // as null.
            RemovePort(port);
            // The removed port's direction is not checked, so both collections are refreshed.
            OnPropertyChanged(nameof(InputPorts));
            OnPropertyChanged(nameof(OutputPorts));
        }

        /// <summary>
        /// Notifies that an input property has changed.
        /// </summary>
        /// <param name="propertyName">propertyName.</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // The base notification is raised before the derived ButtonStyle or ButtonImage
            // notification.
            base.OnPropertyChanged(propertyName);

            // The derived names do not match Style or Image, so the recursive call only goes one
            // level deep.
            if (propertyName.EqualsOrdinal(nameof(Style)))
            {
                IsPrimary = Style == ChipStyleOption.Primary;
                OnPropertyChanged(nameof(ButtonStyle));
            }
            else if (propertyName.EqualsOrdinal(nameof(Image)))
            {
                OnPropertyChanged(nameof(ButtonImage));
            }
        }

        /// <summary>
        /// Deserialize the ports of the block.
        /// </summary>
        /// <param name="info">The XML element representing the block.</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            // The base runs first so the block's common state is restored before ports are added.
            base.DeserializeBlockInformation(info);

            var ports = info.Element("Ports");
            if (ports != null)
            {
                foreach (var port in ports.Elements("Port"))
                {
                    var xDirection = port.Attribute("Direction");
                    // Ports whose Direction attribute is missing or does not parse are skipped
                    // silently, so loading never fails on a bad port entry.
                    if (xDirection != null && Enum.TryParse(xDirection.Value, out BlockPortDirection direction))
                    {
                        var name = port.AttributeValue("Name", string.Empty);
                        var locX = port.AttributeValue("X", 0.0);
                        var locY = port.AttributeValue("Y", 0.0);
                        // Loaded ports are rebuilt through AddCustomPort, so they always get
                        // analog, digital and clock data set to false. Only name, direction and
                        // location are kept from the file.
                        AddCustomPort(name, direction, locX, locY);
                    }
                }
            }
        }

        /// <summary>
        /// Serialize the ports of the block.
        /// </summary>
        /// <param name="info">The XML element representing the block.</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            // The base writes its part first, and the Ports element is appended after it.
            // Deserialization reads it back by element name, so its position does not matter.
            base.SerializeBlockInformation(info);

            var ports = new XElement("Ports");
            // Every port in Ports is written, including ports the base class created, and on load
            // each one is added again as a custom port.
            foreach (var port in Ports)
            {
                var p = new XElement("Port");
                p.SetAttributeValue("Name", port.Name);
                // The enum is written as its name text, which is the form Enum.TryParse reads back
                // when the block is loaded.
                p.SetAttributeValue("Direction", port.Direction);
                p.SetAttributeValue("X", port.Location.X);
                p.SetAttributeValue("Y", port.Location.Y);
                ports.Add(p);
            }
            info.Add(ports);
        }

        /// <summary>
        /// Get a new unique port name
        /// </summary>
        /// <param name="basename">The base name to use for the port</param>
        /// <param name="minIndex">A default index suffix that will be used if the basename causes a collision and to try first before starting from 2</param>
        /// <returns>A string representing a unique name</returns>
        private string NewUniquePortName(string basename, int? minIndex = null)
        {
            // With minIndex given, the first candidate is basename plus minIndex ("Input1").
            // Without it, the bare basename is tried first and suffixes then start at 0 ("Port",
            // "Port0", "Port1").
            int index = minIndex ?? 0;
            var pname = minIndex != null ? basename + index : basename;
            // The post-increment means the first retry rebuilds the same name. With "Input1"
            // taken, the loop tries "Input1" again (index becomes 2) and then "Input2", so it only
            // costs one extra pass.
            while (Ports.Any(p => p.Name.EqualsOrdinal(pname, true)))
                pname = basename + index++;
            return pname;
        }

        #endregion Methods
    }
}
