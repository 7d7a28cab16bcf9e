// The elements that the schema classes create but that stood nowhere: the table group, the check-box
// element of a parameter's bits (PageElement), the option list of an enumerated parameter and the AD9516
// panel of the Titanium boards. Written from their callers, in the style of the other elements.
using System;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    /// <summary>
    /// A group whose elements sit in the rows and columns of a table.
    /// </summary>
    internal class TableGroupElement : UIElement
    {
        private GroupBox groupBox1;
        private TableLayoutPanel table;

        /// <summary>
        /// The table sits inside the group box at (3, 16), below its caption, and both size
        /// themselves to their content, so the element grows with the cells added later through
        /// AddUIElement.
        /// </summary>
        public TableGroupElement(System.Drawing.Point point, Color color, string name)
        {
            groupBox1 = new GroupBox { AutoSize = true, Dock = DockStyle.Fill, ForeColor = Color.White, Name = name, Text = name, BackColor = color };
            table = new TableLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = new System.Drawing.Point(3, 16) };
            groupBox1.Controls.Add(table);
            Controls.Add(groupBox1);
            AutoSize = true;
            Location = point;
        }

        internal void AddUIElement(UIElement uie, int row, int column, int columnSpan)
        {
            // TableLayoutPanel takes column before row; a span below 1, such as 0, is raised to 1.
            table.Controls.Add(uie, column, row);
            table.SetColumnSpan(uie, Math.Max(1, columnSpan));
        }
    }

    /// <summary>
    /// One check box per bit of a parameter, most significant first; a click writes the parameter.
    /// </summary>
    public sealed class PageElement : UIElement
    {
        /// <summary>
        /// boxes[i] stands for bit i of the parameter value, bit 0 being the least significant.
        /// </summary>
        private readonly CheckBox[] boxes;
        /// <summary>
        /// Set while ChangeState fills the boxes from the parameter, so StateChanged does not write
        /// back the value just received.
        /// </summary>
        private bool updating;

        public PageElement(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, Color cl)
        {
            Param = parameter;
            DefBackColor = cl;
            // One box per bit of all bit fields together, e.g. fields of 4 and 3 bits give 7 boxes
            // for bits 0 to 6.
            int width = 0;
            foreach (BitField bitField in parameter.BitField)
            {
                width += bitField.Width;
            }

            var label1 = new Label { Text = parameter.Name, Dock = DockStyle.Top, TextAlign = ContentAlignment.TopCenter, BackColor = Color.Transparent };
            var flow = new FlowLayoutPanel { Dock = DockStyle.Fill };
            boxes = new CheckBox[width];
            // Boxes are added from the highest bit down, so the flow panel shows the most
            // significant bit first; boxes of a parameter with access R are disabled.
            for (int i = width - 1; i >= 0; i--)
            {
                boxes[i] = new CheckBox { Text = i.ToString(), AutoSize = true, Enabled = parameter.Access != ParameterAccess.R };
                boxes[i].CheckedChanged += StateChanged;
                flow.Controls.Add(boxes[i]);
            }
            Controls.Add(flow);
            Controls.Add(label1);
            BorderStyle = BorderStyle.Fixed3D;
            Name = parameter.Name;
            Size = s;
            Location = p;
            BackColor = DefBackColor;
            parameter.PropertyChanged += ParameterPropertyChanged;
        }

        private void ChangeState(ulong v)
        {
            updating = true;
            for (int i = 0; i < boxes.Length; i++)
            {
                // Bits of v above the box count are ignored.
                boxes[i].Checked = ((v >> i) & 1) == 1;
            }
            updating = false;
            BackColor = DefBackColor;
        }

        private void StateChanged(object sender, EventArgs e)
        {
            if (updating)
                return;
            // The whole value is rebuilt from all boxes, e.g. boxes 0 and 2 checked give 0b101 =
            // 5.
            ulong value = 0;
            for (int i = 0; i < boxes.Length; i++)
            {
                if (boxes[i].Checked)
                    value |= 1UL << i;
            }
            // Yellow marks a written value not yet reported back; ChangeState restores the default
            // colour when CurrentValue changes.
            BackColor = Color.Yellow;
            Param.WriteParameter(value);
        }

        private void ParameterPropertyChanged(object sender, EventArgs e)
        {
            // Only CurrentValue changes update the boxes; the cast expects
            // PropertyChangedEventArgs.
            if (((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName == "CurrentValue")
            {
                ChangeState(((Parameter)sender).CurrentValue);
            }
        }
    }

    /// <summary>
    /// The options of an enumerated parameter as a drop-down list or as radio buttons; choosing one
    /// writes its value.
    /// </summary>
    public sealed class OptionElement : UIElement
    {
        /// <summary>
        /// Taken from the parameter's Enumeration constraints; a parameter with constraints of
        /// another type fails this cast in the constructor.
        /// </summary>
        private readonly Option[] options;
        private readonly ComboBox comboBox1;
        private readonly RadioButton[] radios;
        private bool updating;

        public OptionElement(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, Color cl, bool radioButtons)
        {
            Param = parameter;
            DefBackColor = cl;
            options = ((Enumeration)parameter.Constraints).Option;

            var label1 = new Label { Text = parameter.Name, Dock = DockStyle.Top, TextAlign = ContentAlignment.TopCenter, BackColor = Color.Transparent };
            // Exactly one of radios and comboBox1 is created, so SelectedIndex tells the two modes
            // apart by whether comboBox1 is null.
            if (radioButtons)
            {
                var flow = new FlowLayoutPanel { Dock = DockStyle.Fill };
                radios = new RadioButton[options.Length];
                for (int i = 0; i < options.Length; i++)
                {
                    radios[i] = new RadioButton { Text = options[i].Name, AutoSize = true };
                    radios[i].CheckedChanged += StateChanged;
                    flow.Controls.Add(radios[i]);
                }
                Controls.Add(flow);
            }
            else
            {
                comboBox1 = new ComboBox { Dock = DockStyle.Bottom, DropDownStyle = ComboBoxStyle.DropDownList };
                // The Option objects themselves are the items, so the list shows whatever their
                // ToString returns.
                comboBox1.Items.AddRange(options);
                comboBox1.SelectedIndexChanged += StateChanged;
                Controls.Add(comboBox1);
            }
            Controls.Add(label1);
            BorderStyle = BorderStyle.Fixed3D;
            Padding = new Padding(3);
            Name = parameter.Name;
            Size = s;
            Location = p;
            BackColor = DefBackColor;
            parameter.PropertyChanged += ParameterPropertyChanged;
        }

        private int SelectedIndex
        {
            get
            {
                if (comboBox1 != null)
                    return comboBox1.SelectedIndex;
                // The index of the first checked radio button, or -1 when none is checked.
                return Array.FindIndex(radios, r => r.Checked);
            }
            set
            {
                // Suppresses the CheckedChanged and SelectedIndexChanged events raised while the
                // selection is set in code, so nothing is written back to the parameter.
                updating = true;
                if (comboBox1 != null)
                    comboBox1.SelectedIndex = value;
                else
                    for (int i = 0; i < radios.Length; i++)
                        radios[i].Checked = i == value;
                updating = false;
            }
        }

        private void ChangeState(ulong v)
        {
            // Finds the option whose Value bytes convert to v; with no match the index is -1,
            // which clears the combo box selection or unchecks every radio button.
            SelectedIndex = Array.FindIndex(options, o => BytesToNumeric.BigEndianArrayToUInt32(o.Value) == v);
            BackColor = DefBackColor;
        }

        private void StateChanged(object sender, EventArgs e)
        {
            // Code-driven changes and the state with nothing selected write nothing.
            if (updating || SelectedIndex < 0)
                return;
            BackColor = Color.Yellow;
            // The same conversion ChangeState uses for matching, so a written option is found
            // again when the value comes back.
            Param.WriteParameter(BytesToNumeric.BigEndianArrayToUInt32(options[SelectedIndex].Value));
        }

        private void ParameterPropertyChanged(object sender, EventArgs e)
        {
            if (((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName == "CurrentValue")
            {
                ChangeState(((Parameter)sender).CurrentValue);
            }
        }
    }

    /// <summary>
    /// The AD9516 clock panel of the Titanium boards. Its controls stand nowhere in this program, so it
    /// shows the parameter it is bound to and nothing more.
    /// </summary>
    public sealed class TitaniumAD9156Element : UIElement
    {
        /// <summary>
        /// Shows only the parameter's name and does not subscribe to PropertyChanged, so nothing
        /// here changes after construction.
        /// </summary>
        public TitaniumAD9156Element(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, Color cl)
        {
            Param = parameter;
            DefBackColor = cl;
            Controls.Add(new Label { Text = parameter.Name, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Size = s;
            Location = p;
            BackColor = DefBackColor;
        }
    }
}
