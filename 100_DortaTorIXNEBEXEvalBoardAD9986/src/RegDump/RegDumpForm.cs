// Written for this build: the register dump dialog that the debug panel's "Reg Dump..." button opens, which no file
// of this part held. It reads a range of the FPGA's registers (start address and count, in hex) and lists them, one
// "address: value" line each.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986.RegDump
{
    public class RegDumpForm : Form
    {
        private readonly IFpgaRegisterIo registerIo;
        private readonly TextBox textBox_start = new TextBox { Name = "textBox_start", Text = "0", Width = 80 };
        private readonly TextBox textBox_count = new TextBox { Name = "textBox_count", Text = "100", Width = 80 };
        private readonly Button button_read = new Button { Name = "button_read", Text = "Read" };
        private readonly TextBox textBox_dump = new TextBox { Name = "textBox_dump", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F) };

        public RegDumpForm(IFpgaRegisterIo registerIo)
        {
            this.registerIo = registerIo;
            Text = "FPGA Register Dump";
            Width = 360;
            Height = 480;
            var toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            toolbar.Controls.AddRange(new Control[] { new Label { Text = "Start (hex)", AutoSize = true }, textBox_start, new Label { Text = "Count (hex)", AutoSize = true }, textBox_count, button_read });
            Controls.Add(textBox_dump);
            Controls.Add(toolbar);
            button_read.Click += (s, e) => ReadRegisters();
        }

        /// <summary>Reads the range set on the form and lists it; a range that cannot be read is shown as its error.</summary>
        public void ReadRegisters()
        {
            try
            {
                uint start = uint.Parse(textBox_start.Text, NumberStyles.HexNumber);
                uint count = uint.Parse(textBox_count.Text, NumberStyles.HexNumber);
                uint[] values = registerIo.ReadRegisters(start, count);
                textBox_dump.Text = string.Join(Environment.NewLine, values.Select((v, i) => string.Format("0x{0:X4}: 0x{1:X8}", start + i, v)));
            }
            catch (Exception ex)
            {
                textBox_dump.Text = ex.Message;
            }
        }
    }
}
