/*
 * Shows one loaded data file as a row in a list of loaders, with its path, sample count and
 * format, and lets the user set how its samples are adjusted after loading. Assigning Vector
 * subscribes this control to the DataFile's PostProcessData event. That handler then rescales each
 * sample around the midpoint for the DAC resolution and runs the user's bitwise operations over
 * it. The Load handler shows a busy state, which DoneProcessing clears once loading ends.
 * DoneProcessing also fills in the results and warns when the sample count is not a multiple of
 * 256. Most UI updates are marshalled through Invoke when called off the UI thread.
 */
namespace DortaTor.Vector.Common
{
    using NationalInstruments.UI.WindowsForms;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Resources;
    using System.Runtime;
    using System.Windows.Forms;

    public partial class DataFileLoader_File : VectorGeneratorControl
    {
        /// <summary>
        /// The loaded vector, set through Vector; several handlers cast it to DataFile, so it must
        /// be one.
        /// </summary>
        private IDataVector vect;
        private IContainer components;
        private Panel panel1;
        private TextBox textBox_length;
        private Label label2;
        private TextBox textBox_filePath;
        private Label label1;
        private Label label_displayIndex;
        private TextBox textBox_format;
        private Label label3;
        private Label label_processing;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private RotationLabel rotationLabel1;
        private Button button_advanced;
        private GroupBox groupBox1;
        private ListBox listBox_bitwiseOps;
        private ComboBox comboBox_bitwiseOperation;
        private Label label4;
        private Button button_addBitwiseOp;
        private Label label6;
        private NumericEdit numericEdit_bits;
        private Label label5;
        private Button button_bitwiseRemove;
        private Label label_graphFormat;
        private ComboBox comboBox_signedUnsigned;
        private NumericEdit numericEdit_scaling;
        private Label label7;
        private Label label_bad_filesize;
        private ImageList imageList1;
        private ToolTip toolTip_filesize;
        private NumericEdit numericEdit_dacResolution;
        private Label label8;
        private Label label9;
        /// <summary>
        /// Path last passed to DoneProcessing, which copies it into the path box.
        /// </summary>
        private string filePath = "";

        public DataFileLoader_File(string path)
        {
            this.InitializeComponent();
            // 0x68 is 104, the collapsed height that hides the options area; button_advanced_Click
            // switches between this and 210.
            base.Height = 0x68;
            // The path box is updated through Invoke when the constructor runs off the control's
            // UI thread.
            if (this.textBox_filePath.InvokeRequired)
            {
                MethodInvoker method = null;
                this.textBox_filePath.Invoke(method = delegate {
                    this.textBox_filePath.Text = path;
                });
            }
            else
            {
                this.textBox_filePath.Text = path;
            }
        }

        private void button_addBitwiseOp_Click(object sender, EventArgs e)
        {
            BitwiseOperation item = new BitwiseOperation();
            // The selected display string decides the operation; if no branch matches, the item is
            // added with its default settings. The add button stays disabled until a selection is
            // committed, so SelectedItem is set here.
            if (this.comboBox_bitwiseOperation.SelectedItem.ToString() == "Shift Left")
            {
                item.Operation = BitwiseOperation.BitwiseOperations.Shift;
                item.Direction = BitwiseOperation.BitwiseDirection.Left;
                // The bit count is read only for shifts, and the cast to int drops any fraction.
                item.Magnitude = (int) this.numericEdit_bits.Value;
            }
            else if (this.comboBox_bitwiseOperation.SelectedItem.ToString() == "Shift Right")
            {
                item.Operation = BitwiseOperation.BitwiseOperations.Shift;
                item.Direction = BitwiseOperation.BitwiseDirection.Right;
                item.Magnitude = (int) this.numericEdit_bits.Value;
            }
            else if (this.comboBox_bitwiseOperation.SelectedItem.ToString() == "Invert")
            {
                item.Operation = BitwiseOperation.BitwiseOperations.Invert;
            }
            else if (this.comboBox_bitwiseOperation.SelectedItem.ToString() == "Reverse")
            {
                item.Operation = BitwiseOperation.BitwiseOperations.Reverse;
            }
            else if (this.comboBox_bitwiseOperation.SelectedItem.ToString() == "To Unsigned")
            {
                item.Operation = BitwiseOperation.BitwiseOperations.ToUnsigned;
            }
            else if (this.comboBox_bitwiseOperation.SelectedItem.ToString() == "To Signed")
            {
                item.Operation = BitwiseOperation.BitwiseOperations.ToSigned;
            }
            // List order is the order PostProcessData applies the operations in.
            this.listBox_bitwiseOps.Items.Add(item);
        }

        private void button_advanced_Click(object sender, EventArgs e)
        {
            // The button's own caption records whether the panel is expanded, so the two captions
            // must match these literals exactly.
            if (this.button_advanced.Text == "Options >>")
            {
                base.Height = 210;
                this.button_advanced.Text = "Options <<";
            }
            else if (this.button_advanced.Text == "Options <<")
            {
                base.Height = 0x68;
                this.button_advanced.Text = "Options >>";
            }
        }

        private void button_bitwiseRemove_Click(object sender, EventArgs e)
        {
            // The increment i--, i++ cancels out, so i stays 0 and each pass removes the first
            // remaining selected item until none are selected.
            for (int i = 0; i < this.listBox_bitwiseOps.SelectedItems.Count; i--, i++)
            {
                this.listBox_bitwiseOps.Items.Remove(this.listBox_bitwiseOps.SelectedItems[i]);
            }
        }

        private void comboBox_bitwiseOperation_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.button_addBitwiseOp.Enabled = true;
            // Only shifts use a bit count, so the count box and its labels are enabled just for
            // those two choices.
            if ((this.comboBox_bitwiseOperation.SelectedItem.ToString() == "Shift Left") || (this.comboBox_bitwiseOperation.SelectedItem.ToString() == "Shift Right"))
            {
                this.numericEdit_bits.Enabled = true;
                this.label5.Enabled = true;
                this.label6.Enabled = true;
            }
            else
            {
                this.numericEdit_bits.Enabled = false;
                this.label5.Enabled = false;
                this.label6.Enabled = false;
            }
        }

        /// <summary>
        /// Index 0 means unsigned data, and any other index means signed. This event fires only on
        /// user choices, so the SelectedIndex changes made in code elsewhere do not write back.
        /// </summary>
        private void comboBox_signedUnsigned_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ((DataFile) this.vect).UnsignedData = this.comboBox_signedUnsigned.SelectedIndex == 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void DataFileLoader_File_Load(object sender, EventArgs e)
        {
            // Shows the busy label and wait cursor; DoneProcessing hides the label and restores
            // the cursor.
            this.label_processing.Visible = true;
            this.comboBox_signedUnsigned.SelectedIndex = 0;
            base.Cursor = Cursors.WaitCursor;
            base.Refresh();
        }

        private void DataFileLoader_File_PostProcessData(double[] data)
        {
            // Midpoint of the DAC range. For example, a resolution of 12 gives (4096 - 1) / 2 =
            // 2047.5.
            double num = (Math.Pow(2.0, this.numericEdit_dacResolution.Value) - 1.0) / 2.0;
            // Treats the scaling value as a 20·log10 amplitude ratio, so 0 gives 1 and 6 gives
            // about 1.995.
            double num2 = Math.Pow(10.0, this.numericEdit_scaling.Value / 20.0);
            // Any index other than 1, the signed choice, scales around the midpoint.
            bool flag = this.comboBox_signedUnsigned.SelectedIndex != 1;
            for (int i = 0; i < data.Length; i++)
            {
                if (flag)
                {
                    // Unsigned samples scale around the midpoint. At resolution 12 and scaling 6,
                    // sample 3000 becomes (3000 - 2047.5) * 1.995 + 2047.5, about 3947.7, which
                    // the int cast below truncates to 3947.
                    data[i] = ((data[i] - num) * num2) + num;
                }
                else
                {
                    // Signed samples are narrowed to short first and then scaled about zero.
                    data[i] = ((short) data[i]) * num2;
                }
                int input = (int) data[i];
                foreach (BitwiseOperation operation in this.listBox_bitwiseOps.Items)
                {
                    // Each listed operation changes the same integer in turn, so later operations
                    // see the result of earlier ones.
                    operation.PerformOperation(ref input);
                }
                data[i] = input;
            }
        }

        public void DoneProcessing(string FilePath, string fileFormat)
        {
            // Stored before the UI updates so the path box delegate reads the new value.
            this.filePath = FilePath;
            if (this.textBox_length.InvokeRequired)
            {
                this.textBox_length.Invoke(new MethodInvoker(delegate {
                    this.textBox_length.Text = this.vect.Count().ToString();
                }));
            }
            else
            {
                this.textBox_length.Text = this.vect.Count().ToString();
            }
            if (this.label_processing.InvokeRequired)
            {
                this.label_processing.Invoke(new MethodInvoker(delegate {
                    this.label_processing.Visible = false;
                }));
            }
            else
            {
                this.label_processing.Visible = false;
            }
            if (this.textBox_filePath.InvokeRequired)
            {
                this.textBox_filePath.Invoke(new MethodInvoker(delegate {
                    this.textBox_filePath.Text = this.filePath;
                }));
            }
            else
            {
                this.textBox_filePath.Text = this.filePath;
            }
            if (this.textBox_format.InvokeRequired)
            {
                this.textBox_format.Invoke(new MethodInvoker(delegate {
                    this.textBox_format.Text = fileFormat;
                }));
            }
            else
            {
                this.textBox_format.Text = fileFormat;
            }
            if (this.textBox_filePath.InvokeRequired)
            {
                this.textBox_filePath.Invoke(new MethodInvoker(delegate {
                    // Putting the caret at the end keeps the end of a long path visible in the
                    // box.
                    this.textBox_filePath.Select(this.textBox_filePath.Text.Length, 0);
                }));
            }
            else
            {
                this.textBox_filePath.Select(this.textBox_filePath.Text.Length, 0);
            }
            // Reflects a signed file in the combo box. Setting SelectedIndex in code does not
            // raise SelectionChangeCommitted, so DataFile.UnsignedData is left as it is.
            if (!((DataFile) this.vect).UnsignedData)
            {
                if (this.comboBox_signedUnsigned.InvokeRequired)
                {
                    MethodInvoker method = null;
                    this.comboBox_signedUnsigned.Invoke(method = delegate {
                        this.comboBox_signedUnsigned.SelectedIndex = 1;
                    });
                }
                else
                {
                    this.comboBox_signedUnsigned.SelectedIndex = 1;
                }
            }
            // Counts that are not a multiple of 256 trigger the warning; for example, 1000 % 256 =
            // 232 shows it, while 1024 does not. The length box is narrowed to 121 to make room
            // for the warning label.
            if ((this.vect.Count() % 0x100) != 0)
            {
                MethodInvoker method2;
                if (this.textBox_length.InvokeRequired)
                {
                    method2 = null;
                    this.textBox_length.Invoke(method2 = delegate {
                        this.textBox_length.Width = 0x79;
                    });
                }
                else
                {
                    this.textBox_length.Width = 0x79;
                }
                if (this.label_bad_filesize.InvokeRequired)
                {
                    method2 = null;
                    this.label_bad_filesize.Invoke(method2 = delegate {
                        this.label_bad_filesize.Visible = true;
                    });
                }
                else
                {
                    this.label_bad_filesize.Visible = true;
                }
            }
            // Restores the normal cursor set by the Load handler. This call always goes through
            // Invoke, even on the UI thread.
            base.Invoke(new MethodInvoker(delegate {
                base.Cursor = Cursors.Default;
            }));
        }

        public override int DisplayIndex
        {
            get
            {
                // Throws if the label text is not a valid integer.
                return Convert.ToInt32(this.label_displayIndex.Text);
            }
            set
            {
                this.label_displayIndex.Text = value.ToString();
            }
        }

        public int DataCount
        {
            get
            {
                // Parses the count that DoneProcessing wrote. Before that, the box may not hold a
                // number and the conversion fails.
                return Convert.ToInt32(this.textBox_length.Text);
            }
        }

        public override bool Selected
        {
            get
            {
                // Selection state lives only in the background colour that the setter assigns.
                return (this.BackColor.ToKnownColor() == KnownColor.ActiveCaption);
            }
            set
            {
                if (value)
                {
                    this.BackColor = Color.FromKnownColor(KnownColor.ActiveCaption);
                }
                else
                {
                    this.BackColor = Color.FromKnownColor(KnownColor.Window);
                }
            }
        }

        public override string Text
        {
            get
            {
                // Reading returns ToString() instead of the text stored by the setter.
                return this.ToString();
            }
            set
            {
                base.Text = value;
            }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            base.Cursor = Cursors.WaitCursor;
            Form_graph graph = new Form_graph();
            // The graph gets the vector's data and display name, is shown modally over this
            // control, and is disposed once it closes.
            graph.LoadVector(this.vect.Data, this.vect.DisplayName);
            graph.ShowDialog(this);
            graph.Dispose();
            base.Cursor = Cursors.Default;
        }

        private void listBox_bitwiseOps_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Removing is possible only while at least one operation is selected.
            this.button_bitwiseRemove.Enabled = this.listBox_bitwiseOps.SelectedItems.Count > 0;
        }

        private void numericEdit_dacResolution_ValueChanged(object sender, EventArgs e)
        {
            // Skipped until a vector is assigned. Otherwise the new resolution goes to the
            // DataFile, while PostProcessData reads the control's value directly.
            if (this.vect != null)
            {
                ((DataFile) this.vect).Resolution = (int) this.numericEdit_dacResolution.Value;
            }
        }

        /// <summary>
        /// Clicks go to the grandparent control, which must be a DataFileLoader, together with the
        /// current modifier keys.
        /// </summary>
        private void panel1_MouseClick(object sender, MouseEventArgs e)
        {
            ((DataFileLoader) base.Parent.Parent).ControlClicked(this, Control.ModifierKeys);
        }

        /// <summary>
        /// The one vector of this file, assigned through Vector.
        /// </summary>
        public override IDataVector[] Vectors
        {
            get
            {
                // Always a one-element array, even while no vector is assigned.
                return new IDataVector[] { this.vect };
            }
        }

        public IDataVector Vector
        {
            get
            {
                return this.vect;
            }
            // Every set adds a PostProcessData handler to the assigned DataFile.
            set
            {
                // A null value fails on the event subscription below, and a non-DataFile value
                // fails the cast.
                this.vect = value;
                ((DataFile) this.vect).PostProcessData += new DataFile.PostProcessDelegate(this.DataFileLoader_File_PostProcessData);
            }
        }
    }
}
