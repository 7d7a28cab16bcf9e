// Written for this build: the idle-pattern dialog that the eval-board panels (020, 017, 069, 153, 160, 165, 177,
// 188) and the IXNEBEX2 unit panel (080) open with their device. No part held it; it shows and sets the device's
// IHardwareIdlePattern: whether the idle pattern is used, and its words.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.IdlePatternTool
{
    /// <summary>
    /// Shows the idle pattern of a pattern generator (one hex word a line) and whether it is enabled;
    /// Apply writes both to the device.
    /// </summary>
    public class Form_idlePattern : Form
    {
        /// <summary>
        /// Taken from the device at construction; Apply writes to it, and nothing else in the form
        /// changes it.
        /// </summary>
        private readonly IHardwareIdlePattern idlePattern;
        private CheckBox checkBox_enabled;
        private TextBox textBox_pattern;
        private Button button_apply;
        private Button button_close;

        /// <summary>
        /// Both public constructors only pass on the device's IdlePattern.
        /// </summary>
        public Form_idlePattern(IDPGControllerDevice device)
            : this(device.IdlePattern)
        {
        }

        public Form_idlePattern(IHardwareDevice device)
            : this(device.IdlePattern)
        {
        }

        private Form_idlePattern(IHardwareIdlePattern idlePattern)
        {
            this.idlePattern = idlePattern;
            InitializeComponent();
            checkBox_enabled.Checked = idlePattern.Enabled;
            // A null pattern shows as an empty box; each word shows as 0x and eight hex digits, so
            // 255 becomes 0x000000FF.
            textBox_pattern.Lines = (idlePattern.Pattern ?? new uint[0]).Select(w => "0x" + w.ToString("X8")).ToArray();
        }

        /// <summary>The words of the text box, hex (0x...) or decimal; null and a message if one cannot be read.</summary>
        private uint[] PatternFromText()
        {
            // Blank lines and surrounding spaces are dropped, so they count as no words.
            var words = textBox_pattern.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            var pattern = new uint[words.Length];
            for (int i = 0; i < words.Length; i++)
            {
                string w = words[i];
                // A 0x or 0X prefix selects hex for the rest of the word, otherwise decimal; a
                // negative value or one wider than 32 bits fails to parse.
                bool ok = w.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    ? uint.TryParse(w.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out pattern[i])
                    : uint.TryParse(w, NumberStyles.Integer, CultureInfo.InvariantCulture, out pattern[i]);
                if (!ok)
                {
                    MessageBox.Show(this, "'" + w + "' is not a pattern word.", "Idle Pattern", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Stops at the first bad word, so nothing is written.
                    return null;
                }
            }
            return pattern;
        }

        private void button_apply_Click(object sender, EventArgs e)
        {
            uint[] pattern = PatternFromText();
            if (pattern == null)
                return;
            // Pattern is written before Enabled, and only after every word has parsed.
            idlePattern.Pattern = pattern;
            idlePattern.Enabled = checkBox_enabled.Checked;
        }

        /// <summary>
        /// Close only sets Cancel as its dialog result and has no handler, so Apply does not close
        /// the form, and changes already applied stay on the device.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBox_enabled = new CheckBox();
            this.textBox_pattern = new TextBox();
            this.button_apply = new Button();
            this.button_close = new Button();
            this.SuspendLayout();
            this.checkBox_enabled.Name = "checkBox_enabled";
            this.checkBox_enabled.Text = "Idle pattern enabled";
            this.checkBox_enabled.Location = new System.Drawing.Point(12, 12);
            this.checkBox_enabled.Size = new System.Drawing.Size(200, 20);
            this.textBox_pattern.Name = "textBox_pattern";
            this.textBox_pattern.Multiline = true;
            this.textBox_pattern.ScrollBars = ScrollBars.Vertical;
            this.textBox_pattern.Location = new System.Drawing.Point(12, 38);
            this.textBox_pattern.Size = new System.Drawing.Size(200, 150);
            this.button_apply.Name = "button_apply";
            this.button_apply.Text = "Apply";
            this.button_apply.Location = new System.Drawing.Point(56, 196);
            this.button_apply.Click += new EventHandler(this.button_apply_Click);
            this.button_close.Name = "button_close";
            this.button_close.Text = "Close";
            this.button_close.DialogResult = DialogResult.Cancel;
            this.button_close.Location = new System.Drawing.Point(137, 196);
            this.AcceptButton = this.button_apply;
            this.CancelButton = this.button_close;
            this.ClientSize = new System.Drawing.Size(224, 230);
            this.Controls.AddRange(new Control[] { this.checkBox_enabled, this.textBox_pattern, this.button_apply, this.button_close });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_idlePattern";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Idle Pattern";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
