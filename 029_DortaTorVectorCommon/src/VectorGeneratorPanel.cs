using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.Common
{
	/// <summary>
	/// Panel of a generator in the DataFileLoader: its number and name (a click on either selects
	/// it), its parameters in columns, a status line and its vector (I, or I and Q when complex). A
	/// changed parameter goes to the generator and refreshes the loader. The parameters are saved as
	/// attributes of one element.
	/// </summary>
	public abstract class VectorGeneratorPanel : VectorGeneratorControl
	{
		private readonly DataGenerated vectorI = new DataGenerated();
		private readonly DataGenerated vectorQ = new DataGenerated();
		private readonly List<KeyValuePair<string, Control>> saved = new List<KeyValuePair<string, Control>>();
		private readonly IVectorGeneratorParent parent;
		private readonly string element;
		private readonly ToolTip popup;
		private readonly Label label_displayIndex;
		private readonly Label label_status;
		private bool loading;

		protected NumericEdit numericEdit_sampleRate;
		protected NumericEdit numericEdit_samples;
		protected NumericEdit numericEdit_resolution;
		protected CheckBox checkBox_unsigned;
		protected CheckBox checkBox_complex;

		protected VectorGeneratorPanel(string name, string element, IVectorGeneratorParent parent, ToolTip popup, int height,
			DataGenerated.DataNeededDelegate generateI, DataGenerated.DataNeededDelegate generateQ, Func<int> count)
		{
			this.parent = parent;
			this.element = element;
			this.popup = popup;
			BackColor = SystemColors.Window;
			BorderStyle = BorderStyle.FixedSingle;
			Size = new Size(900, height);

			label_displayIndex = new Label { Location = new Point(3, 3), AutoSize = true, Font = new Font(Font, FontStyle.Bold), Cursor = Cursors.Hand };
			var label_name = new Label { Location = new Point(40, 3), AutoSize = true, Text = name };
			label_status = new Label { Location = new Point(6, height - 24), AutoSize = true };
			label_displayIndex.MouseClick += (s, e) => parent?.ControlClicked(this, ModifierKeys);
			label_name.MouseClick += (s, e) => parent?.ControlClicked(this, ModifierKeys);
			Controls.AddRange(new Control[] { label_displayIndex, label_name, label_status });

			vectorI.DataNeeded += generateI;
			vectorQ.DataNeeded += generateQ;
			foreach (DataGenerated v in new[] { vectorI, vectorQ })
			{
				v.DisplayName = name;
				v.CountUpdateRequested += s => ((DataGenerated)s).SetCount(count());
				// A board that needs another number format or resolution sets it on the vector.
				v.NumberFormatChanged += s => checkBox_unsigned.Checked = s.NumberFormat == DataVectorNumberFormat.Unsigned;
				v.ResolutionChanged += s => { if (numericEdit_resolution.Value != s.Resolution) numericEdit_resolution.Value = s.Resolution; };
			}
		}

		/// <summary>
		/// Adds a labelled parameter, saved under <paramref name="name"/> (by default its label
		/// without spaces).
		/// </summary>
		protected NumericEdit AddEdit(string text, int column, int y, double value, NumericFormatMode format, string name = null)
		{
			Controls.Add(new Label { Text = text + ":", Location = new Point(6 + column * 180, y + 3), Size = new Size(78, 16) });
			var edit = new NumericEdit { Location = new Point(84 + column * 180, y), Size = new Size(92, 20), FormatMode = format, Value = value };
			edit.AfterChangeValue += (s, e) => ParameterChanged();
			Controls.Add(edit);
			saved.Add(new KeyValuePair<string, Control>(name ?? text.Replace(" ", string.Empty), edit));
			return edit;
		}

		/// <summary>
		/// Adds the sample rate, samples, resolution (hidden until the loader shows it) and unsigned
		/// settings, each at its column and row.
		/// </summary>
		protected void AddSampling(Point sampleRate, Point samples, Point resolution, Point unsigned)
		{
			numericEdit_sampleRate = AddEdit("Sample Rate", sampleRate.X, sampleRate.Y, 100e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true));
			numericEdit_samples = AddEdit("Samples", samples.X, samples.Y, 4096, NumericFormatMode.CreateGenericMode("F0"));
			numericEdit_resolution = AddEdit("Resolution", resolution.X, resolution.Y, 16, NumericFormatMode.CreateGenericMode("0 'bits'"));
			numericEdit_sampleRate.Range = new Range(double.Epsilon, double.MaxValue);
			numericEdit_samples.Range = new Range(1, int.MaxValue);
			numericEdit_resolution.Range = new Range(1, 32);
			ShowResolutionControl = false;
			checkBox_unsigned = AddCheck("Unsigned", "Unsigned", unsigned.X, unsigned.Y);
		}

		protected CheckBox AddCheck(string text, string name, int column, int y)
		{
			var check = new CheckBox { Text = text, Location = new Point(6 + column * 180, y), AutoSize = true };
			check.CheckedChanged += (s, e) => ParameterChanged();
			Controls.Add(check);
			saved.Add(new KeyValuePair<string, Control>(name, check));
			return check;
		}

		/// <summary>
		/// Hands the values of the panel to the generator and shows the status.
		/// </summary>
		protected abstract void ApplyParameters();

		protected void ParameterChanged()
		{
			if (loading)
				return;
			ApplyParameters();
			parent?.RefreshLoadedFiles();
		}

		protected void SetVectors(double sampleRate, int resolution)
		{
			foreach (DataGenerated v in new[] { vectorI, vectorQ })
			{
				v.SampleRate = sampleRate;
				v.Resolution = resolution;
			}
			vectorI.SubIndex = checkBox_complex.Checked ? "I" : string.Empty;
			vectorQ.SubIndex = "Q";
		}

		/// <summary>
		/// Shows the status line, in red where the values are refused.
		/// </summary>
		protected void ShowStatus(string text, bool refused)
		{
			label_status.ForeColor = refused ? Color.Red : SystemColors.ControlText;
			label_status.Text = text;
		}

		/// <summary>
		/// Shows why a value is refused beside the control that holds it.
		/// </summary>
		protected void Refuse(string text, Control control)
		{
			if (IsHandleCreated)
				popup.Show(text, control, 0, control.Height, 3000);
		}

		/// <summary>
		/// The status line: what the generator makes, or why the values are refused.
		/// </summary>
		public string Status => label_status.Text;

		public override IDataVector[] Vectors =>
			checkBox_complex.Checked ? new IDataVector[] { vectorI, vectorQ } : new IDataVector[] { vectorI };

		public override int DisplayIndex
		{
			get { return vectorI.DisplayIndex; }
			set
			{
				vectorI.DisplayIndex = value;
				vectorQ.DisplayIndex = value;
				label_displayIndex.Text = value.ToString();
			}
		}

		public override bool Selected
		{
			get { return BackColor.ToKnownColor() == KnownColor.ActiveCaption; }
			set { BackColor = Color.FromKnownColor(value ? KnownColor.ActiveCaption : KnownColor.Window); }
		}

		public override bool ShowResolutionControl
		{
			get { return numericEdit_resolution.Visible; }
			set { numericEdit_resolution.Visible = value; Controls[Controls.IndexOf(numericEdit_resolution) - 1].Visible = value; }
		}

		public override void SaveXMLConfig(XmlWriter xml)
		{
			xml.WriteStartElement(element);
			foreach (var item in saved)
			{
				if (item.Value is NumericEdit edit)
					Write(xml, item.Key, edit.Value);
				else
					xml.WriteAttributeString(item.Key, XmlConvert.ToString(((CheckBox)item.Value).Checked));
			}
			SaveContent(xml);
			xml.WriteEndElement();
		}

		public override void LoadXMLConfig(XmlReader xml)
		{
			xml.MoveToContent();
			loading = true;
			try
			{
				foreach (var item in saved)
				{
					string value = xml.GetAttribute(item.Key);
					var edit = item.Value as NumericEdit;
					if (edit == null)
						((CheckBox)item.Value).Checked = value == "true";
					else if (value != null)
						edit.Value = double.Parse(value, CultureInfo.InvariantCulture);
				}
				LoadContent(xml);
			}
			finally
			{
				loading = false;
			}
			ParameterChanged();
		}

		protected static void Write(XmlWriter xml, string name, double value)
		{
			xml.WriteAttributeString(name, value.ToString("R", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes what the element holds besides its attributes.
		/// </summary>
		protected virtual void SaveContent(XmlWriter xml)
		{
		}

		/// <summary>
		/// Reads what the element holds besides its attributes, once these are read.
		/// </summary>
		protected virtual void LoadContent(XmlReader xml)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				popup.Dispose();
			base.Dispose(disposing);
		}
	}
}
