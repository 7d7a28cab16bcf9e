/*
 * Builds a fixed dialog of label and edit rows from its subclasses' constructors: each Add call
 * puts a row in a two-column table, grows the dialog, and records a writer that copies the
 * control's value back through the given setter. The writers run, in the order the rows were
 * added, only when the dialog closes with OK; Cancel, or closing any other way, leaves the edited
 * object untouched.
 */
using System;
using Action = System.Action;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.AdvancedVectorGenerator
{
    /// <summary>
    /// Base of the carrier and payload property dialogs: one labelled row per setting, read from
    /// the carrier when the dialog opens and written back when it closes with OK.
    /// </summary>
    public class PropertiesForm : Form
    {
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(6) };
        /// <summary>
        /// One writer per row, each holding its control; none runs before the form has closed.
        /// </summary>
        private readonly List<Action> writers = new List<Action>();

        public PropertiesForm(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 120);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(table);
            Controls.Add(cancel);
            Controls.Add(ok);
            // The values are read after closing, so every setter sees the final contents of its
            // control, and no setter runs while the user is still editing.
            FormClosed += (s, e) => { if (DialogResult == DialogResult.OK) writers.ForEach(w => w()); };
        }

        private void AddRow(string label, Control control)
        {
            control.Width = 180;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            // Each row adds 28 pixels to the 120-pixel start height, capped at 600: three rows
            // give 204, and from the eighteenth row on the height stays at 600.
            ClientSize = new Size(ClientSize.Width, Math.Min(600, ClientSize.Height + 28));
        }

        /// <param name="unit">"Hz" or "Bd" (shown with SI prefixes), "dB", or empty for a plain number.</param>
        protected NumericEdit AddNumber(string label, double value, string unit, double minimum, double maximum, Action<double> write)
        {
            // A "dB" unit shows the number with up to three decimals and "dB"; any other non-empty
            // unit uses engineering notation with an SI prefix, e.g. 2e6 with "Hz" in mega; an
            // empty unit shows a plain number.
            var format = unit == "dB" ? NumericFormatMode.CreateGenericMode("0.0## 'dB'")
                : unit.Length > 0 ? NumericFormatMode.CreateEngineeringMode("S'" + unit + "'", true)
                : NumericFormatMode.CreateSimpleDoubleMode();
            var edit = new NumericEdit { FormatMode = format, Range = new Range(minimum, maximum), Value = value };
            AddRow(label, edit);
            writers.Add(() => write(edit.Value));
            return edit;
        }

        protected TextBox AddText(string label, string value, Action<string> write)
        {
            var box = new TextBox { Text = value };
            AddRow(label, box);
            writers.Add(() => write(box.Text));
            return box;
        }

        protected ComboBox AddChoice(string label, string value, string[] choices, Action<string> write)
        {
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(choices);
            // A value that is not among the choices leaves no selection, so the first choice is
            // selected, and OK then writes that first choice back.
            combo.SelectedItem = value;
            if (combo.SelectedIndex < 0)
                combo.SelectedIndex = 0;
            AddRow(label, combo);
            writers.Add(() => write((string)combo.SelectedItem));
            return combo;
        }

        protected CheckBox AddCheck(string label, bool value, Action<bool> write)
        {
            var check = new CheckBox { Checked = value };
            AddRow(label, check);
            writers.Add(() => write(check.Checked));
            return check;
        }
    }
}
