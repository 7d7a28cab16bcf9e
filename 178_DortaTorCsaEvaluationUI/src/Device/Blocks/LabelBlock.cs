using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Linq.Expressions;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A block that shows a text label, or the formatted value of a monitored port
	/// </summary>
	public class LabelBlock : Block, IBlockPortMonitor
	{
		private string label = "Text";
		private string formatString;
		private Color foregroundColor = Colors.Black;
		private BlockPort monitorPort;
		private bool isBold;
		private bool isUnderlined;

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelBlock"/> class.
		/// </summary>
		public LabelBlock()
		{
			DisplayName = "ViewBoxLabel";
			AddPort("Monitor", BlockPortDirection.Input, 0.5, 0.5).AddDigitalData(requireData: true);
			if (Application.Current != null)
			{
				var objectFromApplicationResource = Application.Current.TryFindResource("DefaultTextColor");
				// The theme colour is used only if the resource exists and is a Color; otherwise
				// black stays.
				foregroundColor = objectFromApplicationResource is Color ? (Color)objectFromApplicationResource : foregroundColor;
			}
		}

		/// <summary>
		/// Gets the block category.  Applications may override BlockCategory to provide their
		/// own category name for shape block catalog.
		/// </summary>
		public override string BlockCategory
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets or sets the monitor port.
		/// </summary>
		public BlockPort MonitorPort
		{
			get
			{
				return monitorPort;
			}

			set
			{
				// The handler is removed from the old port first so a replaced port no longer
				// updates this label.
				if (monitorPort != null)
				{
					monitorPort.DataChanged -= OnMonitorPortDataChanged;
				}

				monitorPort = value;
				if (monitorPort != null)
				{
					monitorPort.DataChanged += OnMonitorPortDataChanged;
					// The label is refreshed at once so it shows the current value without waiting
					// for a data change.
					RefreshFormat();
				}

				OnPropertyChanged("MonitorPort");
				OnPropertyChanged("IsText");
				OnPropertyChanged("IsDataLink");
			}
		}

		/// <summary>
		/// Returns the description of the block
		/// </summary>
		public override string Description
		{
			get { return "A text label that can appear anywhere on the diagram"; }
		}

		/// <summary>
		/// The default block height
		/// </summary>
		public override double DefaultHeight
		{
			get { return (double)Application.Current.FindResource("smallBlockHeight"); }
		}

		/// <summary>
		/// The default block width
		/// </summary>
		public override double DefaultWidth
		{
			get { return (double)Application.Current.FindResource("mediumBlockWidth"); }
		}

		/// <summary>
		/// The type of properties editor to use
		/// Can be null if the block does not provide a properties editor
		/// </summary>
		public override Type PropertiesEditorType
		{
			get { return typeof(LabelShapePropertiesEditor); }
		}

		/// <summary>
		/// The type of runtime UI to use
		/// Can be null if the block does not provide a runtime UI
		/// </summary>
		public override Type RuntimeEditorType
		{
			get { return null; }
		}

		/// <summary>
		/// Gets or sets the label; if <see cref="IsDataLink"/> is true then return the monitor port value with the format applied
		/// </summary>
		/// <value>The label.</value>
		public string Label
		{
			get
			{
				// When monitoring, the stored label holds the formatted value set by
				// RefreshFormat.
				return IsDataLink && monitorPort == null ? formatString : label;
			}

			set
			{
				label = value;
				OnPropertyChanged("Label");
			}
		}

		/// <summary>
		/// Gets or sets the format string.
		/// </summary>
		/// <value>The format string.</value>
		public string FormatString
		{
			get
			{
				// An empty or null format falls back to a grouped whole-number format; 1234567
				// shows as 1,234,567.
				return !string.IsNullOrEmpty(formatString) ? formatString : "{0:###,0}";
			}

			set
			{
				if (formatString != value)
				{
					// Check to see if the format is valid, if not show error message
					Validation.ClearErrors(() => FormatString);
					try
					{
						// A trial format with 0 checks the string; on FormatException the old
						// format is kept and a validation error is shown.
						value.FormatCurrent(0);
						formatString = value;
						RefreshFormat();
						OnPropertyChanged("FormatString");
					}
					catch (FormatException)
					{
						Validation.AddError(() => FormatString, ValidationMessageCode.InputNotNumeric, "Format string is not valid");
					}
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is a data link to a monitor port
		/// </summary>
		/// <value><c>true</c> if this instance is a data link; otherwise, <c>false</c>.</value>
		public bool IsDataLink
		{
			get { return monitorPort != null; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is text; based upon IsDataLink being false
		/// </summary>
		/// <value><c>true</c> if this instance is text; otherwise, <c>false</c>.</value>
		public bool IsText
		{
			get { return monitorPort == null; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is bold.
		/// </summary>
		public bool IsBold
		{
			get
			{
				return isBold;
			}

			set
			{
				isBold = value;
				OnPropertyChanged("IsBold");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is underlined.
		/// </summary>
		public bool IsUnderlined
		{
			get
			{
				return isUnderlined;
			}

			set
			{
				isUnderlined = value;
				OnPropertyChanged("IsUnderlined");
			}
		}

		/// <summary>
		/// Gets or sets the color of the foreground.
		/// </summary>
		/// <value>The color of the foreground.</value>
		public Color ForegroundColor
		{
			get
			{
				return foregroundColor;
			}

			set
			{
				foregroundColor = value;
				OnPropertyChanged("ForegroundColor");
			}
		}

		/// <summary>
		/// Calculates the output port values for a block.
		/// Self-calculating blocks should override this.
		/// </summary>
		protected override void DoCalculateOutputs()
		{
		}

		/// <summary>
		/// Disposes the Block
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> to dispose all resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && monitorPort != null)
			{
				monitorPort.DataChanged -= OnMonitorPortDataChanged;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Serializes the information regarding the custom block configuration
		/// </summary>
		/// <param name="info">
		/// The XML information element that containing the custom configuration.
		/// </param>
		protected override void SerializeBlockInformation(XElement info)
		{
			if (info != null)
			{
				// Label is written as an element rather than an attribute, so multi-line text and
				// markup characters round-trip.
				info.Add(new XElement("Label", Label));
				info.Add(new XElement("FormatString", FormatString));
				info.SetAttributeValue("IsBold", IsBold);
				info.SetAttributeValue("IsUnderlined", IsUnderlined);
				info.SetAttributeValue("ForegroundColor", ForegroundColor);
			}
		}

		/// <summary>
		/// De-serializes the information regarding the block configuration
		/// </summary>
		/// <param name="info">
		/// The XML information element that containing the custom configuration.
		/// </param>
		protected override void DeserializeBlockInformation(XElement info)
		{
			if (info != null)
			{
                XElement element = info.Element("Label");
				// A missing element keeps the current value instead of blanking it.
				Label = element == null ? Label : element.Value;

                element = info.Element("FormatString");
				// The format goes through the validating setter, so an unusable stored format
				// leaves the current one and records an error.
				FormatString = element == null ? FormatString : element.Value;
				IsBold = info.AttributeValue("IsBold", false);
				IsUnderlined = info.AttributeValue("IsUnderlined", false);
				ForegroundColor = info.AttributeValue("ForegroundColor", ForegroundColor);
			}
		}

		/// <summary>
		/// Updates the format.
		/// </summary>
		protected void RefreshFormat()
		{
			if (IsDataLink)
			{
				try
				{
					// The current culture is used because the label is for display, not for
					// saving.
					Label = String.Format(CultureInfo.CurrentCulture, FormatString, monitorPort.ClockData.Frequency);
				}
				catch (FormatException)
				{
					// If the format still fails, the raw frequency is shown so the label is never
					// left stale.
					Label = monitorPort.ClockData.Frequency.ToString();
				}
			}
		}

		private void OnMonitorPortDataChanged(object sender, EventArgs<NetData> eventArgs)
		{
			RefreshFormat();
		}
	}
}
