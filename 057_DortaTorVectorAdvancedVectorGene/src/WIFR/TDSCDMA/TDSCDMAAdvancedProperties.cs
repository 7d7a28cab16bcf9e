/*
 * A Windows Forms dialog that edits a TDSCDMACarrier in place: every change handler writes
 * straight into the shared carrier, so there is no apply or undo step. The constructor copies
 * carrier values into the controls, and Load fills the timeslot list and selects the first entry,
 * which builds the user grid. The grid mirrors the selected timeslot's Users list, and add, delete
 * and modulation edits update both, matching entries by user number rather than row position. The
 * Rx group is shown only when the constructor flag is set, and its checkbox enables or disables
 * the Rx controls together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA
{
    public class TDSCDMAAdvancedProperties : System.Windows.Forms.Form
    {
        /// <summary>
        /// The carrier under edit, shared with the caller; every handler reads and writes it
        /// directly, so changes are live as soon as a control changes.
        /// </summary>
        private TDSCDMACarrier sc;
        /// <summary>
        /// Read only in Load, where it decides whether the Rx group and its checkbox become
        /// visible.
        /// </summary>
        private bool showRx;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox_timeslots;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox listBox_timeslots;
        private System.Windows.Forms.NumericUpDown numericUpDown_L;
        private System.Windows.Forms.Label label6;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_Freq;
        private System.Windows.Forms.Label label7;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_PL;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_carrierName;
        private System.Windows.Forms.Button button_close;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBox_chipRate;
        private System.Windows.Forms.Label label8;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit1;
        private System.Windows.Forms.DataGridView dataGridView_users;
        private System.Windows.Forms.Button button_deleteUser;
        private System.Windows.Forms.Button button_addUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn User;
        private System.Windows.Forms.DataGridViewComboBoxColumn MT;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox comboBox_timeslotDirection;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox checkBox_enableRx;
        private System.Windows.Forms.GroupBox groupBox_rx;
        private System.Windows.Forms.CheckBox checkBox_de;
        private System.Windows.Forms.TextBox textBox_RFn;
        private System.Windows.Forms.Label label11;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_tune;
        private System.Windows.Forms.NumericUpDown numericUpDown_users;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button button_RFn_browse;
        private System.Windows.Forms.Label label13;

        /// <summary>
        /// InitializeComponent must run before the control assignments, because the controls are
        /// null until then. NumericUpDown throws when given a value outside its Minimum and
        /// Maximum, so sc.Interpolation must be within 0..100000 and sc.RxUsers within 0..1000.
        /// Setting each value fires its change handler, which writes the same value back to the
        /// carrier.
        /// </summary>
        public TDSCDMAAdvancedProperties(TDSCDMACarrier carrier, bool showRxGenerateControls)
        {
            sc = carrier;
            showRx = showRxGenerateControls;
            this.InitializeComponent();

            #region Initialize Controls
            textBox_carrierName.Text = sc.CarrierName;
            numericEdit_PL.Value = sc.PowerLevel;
            numericEdit_Freq.Value = sc.CenterFrequency;
            numericUpDown_L.Value = sc.Interpolation;
            numericEdit1.Value = sc.Sf;
            // CheckedChanged fires only when the value actually changes. The designer leaves the
            // box unchecked, so a true generateRx runs the handler and enables the Rx controls,
            // while a false one leaves them disabled as designed.
            checkBox_enableRx.Checked = sc.generateRx;
            checkBox_de.Checked = sc.DemodulationEnable;
            textBox_RFn.Text = sc.RxRfn;
            numericUpDown_users.Value = sc.RxUsers;
            numericEdit_tune.Value = sc.RxTune;
            #endregion

            showRx = showRxGenerateControls; // Show/Hide Rx group box
        }

        private void TDSCDMAAdvancedProperties_Load(object sender, EventArgs e)
        {
            // Populate listBox
            for (int i = 0; i < sc.Timeslots.Length; i++)
            {
                listBox_timeslots.Items.Add("Timeslot " + i.ToString());
            }
            // Setting the index fires SelectedIndexChanged, which fills the user grid for timeslot
            // 0. With zero timeslots this assignment throws, so the carrier needs at least one.
            listBox_timeslots.SelectedIndex = 0;
            // The chip-rate list holds a single item, and its selection is never written to the
            // carrier.
            comboBox_chipRate.SelectedIndex = 0;

            // Display the Rx controls
            if (showRx)
            {
                this.groupBox_rx.Visible = true;
                this.checkBox_enableRx.Visible = true;
                // A height of 331 makes room for the Rx group box, which sits at y=192 with height
                // 70, below the 231-pixel client area the designer sets.
                this.Height = 331;
            }
        }

        #region General Events
        /// <summary>
        /// Edits go straight to the carrier, so closing the dialog keeps them.
        /// </summary>
        private void numericEdit_PL_ValueChanged(object sender, EventArgs e)
        {
            sc.PowerLevel = numericEdit_PL.Value;
        }

        private void numericEdit_Freq_ValueChanged(object sender, EventArgs e)
        {
            sc.CenterFrequency = numericEdit_Freq.Value;
        }

        private void numericUpDown_L_ValueChanged(object sender, EventArgs e)
        {
            // The cast truncates the decimal, but with the default of zero decimal places the
            // value is already whole.
            sc.Interpolation = (int)numericUpDown_L.Value;
        }
        #endregion

        private void button_close_Click(object sender, EventArgs e)
        {
            // button_close is also the AcceptButton and carries DialogResult.Cancel, so Enter
            // closes the dialog too; edits already made stay in the carrier either way.
            this.Close();
        }


        #region Timeslot Create and Setup
        /// <summary>
        /// Rebuilds the grid from the model each time, so the rows always reflect the selected
        /// timeslot's Users list.
        /// </summary>
        private void listBox_timeslots_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.dataGridView_users.Rows.Clear();
            foreach (User u in sc.Timeslots[listBox_timeslots.SelectedIndex].Users)
            {
                dataGridView_users.Rows.Add(u.Number, u.Modulation);
            }

            // The direction of timeslots 0 and 1 cannot be changed from here; their combo is shown
            // but locked.
            if (listBox_timeslots.SelectedIndex == 0 || listBox_timeslots.SelectedIndex == 1)
            {
                comboBox_timeslotDirection.Enabled = false;
            }
            else
            {
                comboBox_timeslotDirection.Enabled = true;
            }

            // Any direction other than "U" is shown as Downlink.
            if (sc.Timeslots[listBox_timeslots.SelectedIndex].Direction == "U")
            {
                comboBox_timeslotDirection.SelectedItem = "Uplink";
            }
            else
            {
                comboBox_timeslotDirection.SelectedItem = "Downlink";
            }

            // Sf caps the users per timeslot. For example, with Sf=16 and 16 rows, Add User is
            // disabled.
            if (dataGridView_users.Rows.Count >= sc.Sf)
            {
                button_addUser.Enabled = false;
            }
            else
            {
                button_addUser.Enabled = true;
            }
        }

        private void dataGridView_users_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 means a header cell, which has no user behind it.
            if (e.RowIndex == -1) { return; } // ignore header cell value changed events

            int userIndex = (int)this.dataGridView_users.Rows[e.RowIndex].Cells[0].Value;
            string userModulation = (string)this.dataGridView_users.Rows[e.RowIndex].Cells[1].Value;

            // The model user is found by number, because row order need not match list order; if
            // no number matches, the edit is not stored.
            foreach (User u in sc.Timeslots[listBox_timeslots.SelectedIndex].Users)
            {
                if (u.Number == userIndex)
                {
                    u.Modulation = userModulation;
                    return;
                }
            }
        }

        private void button_addUser_Click(object sender, EventArgs e)
        {
            // Picks the smallest positive number not already in the grid, rescanning all rows for
            // each candidate. For example, with rows 1, 2 and 4 the result is 3. Starting at 1
            // means user 0 is never created here.
            int userIndex = 1;
            while (true)
            {
                bool match = false;
                for (int i = 0; i < dataGridView_users.Rows.Count; i++)
                {
                    if ((int)dataGridView_users.Rows[i].Cells[0].Value == userIndex)
                        match = true;
                }
                if (match)
                    userIndex++;
                else
                    break;
            }
            User user = new User(userIndex);
            // The model gets the user first, then the grid shows it, so both hold the same entry.
            sc.Timeslots[listBox_timeslots.SelectedIndex].Users.Add(user);

            this.dataGridView_users.Rows.Add(user.Number, user.Modulation);

            if (dataGridView_users.Rows.Count >= sc.Sf)
            {
                button_addUser.Enabled = false;
            }
        }

        private void dataGridView_users_CurrentCellChanged(object sender, EventArgs e)
        {
            int rowIndex = this.dataGridView_users.CurrentCellAddress.Y;

            // The row index is -1 when there is no current cell, as with an empty grid. User 0 can
            // never be deleted, because its row leaves the button disabled.
            if (rowIndex == -1 || (int)this.dataGridView_users.Rows[rowIndex].Cells[0].Value == 0)
            {
                button_deleteUser.Enabled = false;
            }
            else
            {
                button_deleteUser.Enabled = true;
            }
        }

        private void button_deleteUser_Click(object sender, EventArgs e)
        {
            // The handler relies on Delete being enabled only while a current row exists;
            // otherwise the -1 index would fail.
            int index = this.dataGridView_users.CurrentCellAddress.Y;
            int userIndex = (int)this.dataGridView_users.Rows[index].Cells[0].Value;

            foreach (User u in sc.Timeslots[listBox_timeslots.SelectedIndex].Users)
            {
                if (u.Number == userIndex)
                {
                    // The model entry is found by user number, not by row position, and the grid
                    // row is dropped only after a match. Deleting a user turns Add User back on
                    // when the timeslot drops below the limit.
                    sc.Timeslots[listBox_timeslots.SelectedIndex].Users.Remove(u);
                    this.dataGridView_users.Rows.Remove(this.dataGridView_users.Rows[index]);
                    if (dataGridView_users.Rows.Count < sc.Sf)
                    {
                        button_addUser.Enabled = true;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on user choices, not when the list handler sets
        /// SelectedItem, so merely viewing a timeslot never rewrites its direction. Only "U" and
        /// "D" are stored.
        /// </summary>
        private void comboBox_timeslotDirection_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if ((string)comboBox_timeslotDirection.SelectedItem == "Uplink")
            {
                sc.Timeslots[listBox_timeslots.SelectedIndex].Direction = "U";
            }
            else
            {
                sc.Timeslots[listBox_timeslots.SelectedIndex].Direction = "D";
            }
        }
        #endregion

        #region Receive Reference File Generation
        /// <summary>
        /// All Rx controls are enabled or disabled together along with the flag; when it is
        /// unchecked, the stored Rx values in the carrier are kept.
        /// </summary>
        private void checkBox_enableRx_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_enableRx.Checked)
            {
                label12.Enabled = true;
                textBox_RFn.Enabled = true;
                button_RFn_browse.Enabled = true;
                label13.Enabled = true;
                numericUpDown_users.Enabled = true;
                label11.Enabled = true;
                numericEdit_tune.Enabled = true;
                checkBox_de.Enabled = true;
                sc.generateRx = true;
            }
            else
            {
                label12.Enabled = false;
                textBox_RFn.Enabled = false;
                button_RFn_browse.Enabled = false;
                label13.Enabled = false;
                numericUpDown_users.Enabled = false;
                label11.Enabled = false;
                numericEdit_tune.Enabled = false;
                checkBox_de.Enabled = false;
                sc.generateRx = false;
            }
        }

        private void checkBox_de_CheckedChanged(object sender, EventArgs e)
        {
            sc.DemodulationEnable = checkBox_de.Checked;
        }

        private void numericEdit_tune_ValueChanged(object sender, EventArgs e)
        {
            sc.RxTune = numericEdit_tune.Value;
        }

        private void numericUpDown_users_ValueChanged(object sender, EventArgs e)
        {
            sc.RxUsers = (int)numericUpDown_users.Value;
        }

        private void button_RFn_browse_Click(object sender, EventArgs e)
        {
            // The dialog only chooses a path; nothing is written to the file here. On cancel, the
            // path stays unchanged.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.CheckPathExists = true;
            sfd.CreatePrompt = false;
            sfd.Filter = "All Files|*.*";
            sfd.OverwritePrompt = true;
            sfd.SupportMultiDottedExtensions = true;
            sfd.ValidateNames = true;

            if (sfd.ShowDialog(this) == DialogResult.OK)
            {
                // Setting Text fires TextChanged, which stores the path. The text box is
                // read-only, so this dialog is the only way to change the path from the form.
                textBox_RFn.Text = sfd.FileName;
            }
        }
        private void textBox_RFn_TextChanged(object sender, EventArgs e)
        {
            sc.RxRfn = textBox_RFn.Text;
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // InitializeComponent never assigns components, so the field can still be null
                // here.
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox_timeslots = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBox_timeslotDirection = new System.Windows.Forms.ComboBox();
            this.button_deleteUser = new System.Windows.Forms.Button();
            this.button_addUser = new System.Windows.Forms.Button();
            this.dataGridView_users = new System.Windows.Forms.DataGridView();
            this.User = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MT = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.listBox_timeslots = new System.Windows.Forms.ListBox();
            this.numericUpDown_L = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.numericEdit_Freq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.numericEdit_PL = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_carrierName = new System.Windows.Forms.TextBox();
            this.button_close = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBox_chipRate = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.numericEdit1 = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.checkBox_enableRx = new System.Windows.Forms.CheckBox();
            this.groupBox_rx = new System.Windows.Forms.GroupBox();
            this.checkBox_de = new System.Windows.Forms.CheckBox();
            this.textBox_RFn = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.numericEdit_tune = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.numericUpDown_users = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.button_RFn_browse = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox_timeslots.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_users)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_L)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_Freq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_PL)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit1)).BeginInit();
            this.groupBox_rx.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_tune)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_users)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Name:";
            // 
            // groupBox_timeslots
            // 
            this.groupBox_timeslots.Controls.Add(this.label10);
            this.groupBox_timeslots.Controls.Add(this.label9);
            this.groupBox_timeslots.Controls.Add(this.comboBox_timeslotDirection);
            this.groupBox_timeslots.Controls.Add(this.button_deleteUser);
            this.groupBox_timeslots.Controls.Add(this.button_addUser);
            this.groupBox_timeslots.Controls.Add(this.dataGridView_users);
            this.groupBox_timeslots.Controls.Add(this.label4);
            this.groupBox_timeslots.Controls.Add(this.label3);
            this.groupBox_timeslots.Controls.Add(this.listBox_timeslots);
            this.groupBox_timeslots.Location = new System.Drawing.Point(12, 65);
            this.groupBox_timeslots.Name = "groupBox_timeslots";
            this.groupBox_timeslots.Size = new System.Drawing.Size(661, 121);
            this.groupBox_timeslots.TabIndex = 36;
            this.groupBox_timeslots.TabStop = false;
            this.groupBox_timeslots.Text = "Timeslots";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(291, 16);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(37, 13);
            this.label10.TabIndex = 8;
            this.label10.Text = "Users:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(164, 32);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(52, 13);
            this.label9.TabIndex = 7;
            this.label9.Text = "Direction:";
            // 
            // comboBox_timeslotDirection
            // 
            this.comboBox_timeslotDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_timeslotDirection.FormattingEnabled = true;
            this.comboBox_timeslotDirection.Items.AddRange(new object[] {
            "Downlink",
            "Uplink"});
            this.comboBox_timeslotDirection.Location = new System.Drawing.Point(167, 48);
            this.comboBox_timeslotDirection.Name = "comboBox_timeslotDirection";
            this.comboBox_timeslotDirection.Size = new System.Drawing.Size(121, 21);
            this.comboBox_timeslotDirection.TabIndex = 6;
            this.comboBox_timeslotDirection.SelectionChangeCommitted += new System.EventHandler(this.comboBox_timeslotDirection_SelectionChangeCommitted);
            // 
            // button_deleteUser
            // 
            this.button_deleteUser.Location = new System.Drawing.Point(580, 61);
            this.button_deleteUser.Name = "button_deleteUser";
            this.button_deleteUser.Size = new System.Drawing.Size(75, 23);
            this.button_deleteUser.TabIndex = 5;
            this.button_deleteUser.Text = "Delete User";
            this.button_deleteUser.UseVisualStyleBackColor = true;
            this.button_deleteUser.Click += new System.EventHandler(this.button_deleteUser_Click);
            // 
            // button_addUser
            // 
            this.button_addUser.Location = new System.Drawing.Point(580, 32);
            this.button_addUser.Name = "button_addUser";
            this.button_addUser.Size = new System.Drawing.Size(75, 23);
            this.button_addUser.TabIndex = 4;
            this.button_addUser.Text = "Add User";
            this.button_addUser.UseVisualStyleBackColor = true;
            this.button_addUser.Click += new System.EventHandler(this.button_addUser_Click);
            // 
            // dataGridView_users
            // 
            this.dataGridView_users.AllowUserToAddRows = false;
            this.dataGridView_users.AllowUserToResizeRows = false;
            this.dataGridView_users.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.dataGridView_users.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_users.Columns.AddRange(new DataGridViewColumn[] {
            this.User,
            this.MT});
            this.dataGridView_users.Location = new System.Drawing.Point(294, 32);
            this.dataGridView_users.MultiSelect = false;
            this.dataGridView_users.Name = "dataGridView_users";
            this.dataGridView_users.RowHeadersVisible = false;
            this.dataGridView_users.Size = new System.Drawing.Size(280, 82);
            this.dataGridView_users.TabIndex = 3;
            this.dataGridView_users.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_users_CellValueChanged);
            this.dataGridView_users.CurrentCellChanged += new System.EventHandler(this.dataGridView_users_CurrentCellChanged);
            // 
            // User
            // 
            this.User.HeaderText = "User";
            this.User.Name = "User";
            this.User.ReadOnly = true;
            // 
            // MT
            // 
            this.MT.HeaderText = "Modulation";
            this.MT.Items.AddRange(new object[] {
            "QPSK",
            "16QAM",
            "64QAM"});
            this.MT.Name = "MT";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(152, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(112, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Selected Timeslot:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 26);
            this.label3.TabIndex = 1;
            this.label3.Text = "Available\r\nTimeslots:";
            // 
            // listBox_timeslots
            // 
            this.listBox_timeslots.FormattingEnabled = true;
            this.listBox_timeslots.Location = new System.Drawing.Point(66, 19);
            this.listBox_timeslots.Name = "listBox_timeslots";
            this.listBox_timeslots.Size = new System.Drawing.Size(80, 95);
            this.listBox_timeslots.TabIndex = 0;
            this.listBox_timeslots.SelectedIndexChanged += new System.EventHandler(this.listBox_timeslots_SelectedIndexChanged);
            // 
            // numericUpDown_L
            // 
            this.numericUpDown_L.Location = new System.Drawing.Point(618, 12);
            this.numericUpDown_L.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDown_L.Name = "numericUpDown_L";
            this.numericUpDown_L.Size = new System.Drawing.Size(55, 20);
            this.numericUpDown_L.TabIndex = 34;
            this.numericUpDown_L.ValueChanged += new System.EventHandler(this.numericUpDown_L_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(544, 15);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 33;
            this.label6.Text = "Interpolation:";
            // 
            // numericEdit_Freq
            // 
            this.numericEdit_Freq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6\'Hz\'", true);
            this.numericEdit_Freq.Location = new System.Drawing.Point(425, 12);
            this.numericEdit_Freq.Name = "numericEdit_Freq";
            this.numericEdit_Freq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_Freq.Size = new System.Drawing.Size(113, 20);
            this.numericEdit_Freq.TabIndex = 32;
            this.numericEdit_Freq.ValueChanged += new System.EventHandler(this.numericEdit_Freq_ValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(325, 15);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(94, 13);
            this.label7.TabIndex = 31;
            this.label7.Text = "Center Frequency:";
            // 
            // numericEdit_PL
            // 
            this.numericEdit_PL.CoercionInterval = 0.1;
            this.numericEdit_PL.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0.00 \'dB\'");
            this.numericEdit_PL.Location = new System.Drawing.Point(255, 12);
            this.numericEdit_PL.Name = "numericEdit_PL";
            this.numericEdit_PL.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_PL.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0D);
            this.numericEdit_PL.Size = new System.Drawing.Size(64, 20);
            this.numericEdit_PL.TabIndex = 30;
            this.numericEdit_PL.ValueChanged += new System.EventHandler(this.numericEdit_PL_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(180, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 29;
            this.label2.Text = "Power Level:";
            // 
            // textBox_carrierName
            // 
            this.textBox_carrierName.Location = new System.Drawing.Point(56, 12);
            this.textBox_carrierName.Name = "textBox_carrierName";
            this.textBox_carrierName.ReadOnly = true;
            this.textBox_carrierName.Size = new System.Drawing.Size(118, 20);
            this.textBox_carrierName.TabIndex = 28;
            // 
            // button_close
            // 
            this.button_close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_close.Location = new System.Drawing.Point(595, 196);
            this.button_close.Name = "button_close";
            this.button_close.Size = new System.Drawing.Size(75, 23);
            this.button_close.TabIndex = 37;
            this.button_close.Text = "Close";
            this.button_close.UseVisualStyleBackColor = true;
            this.button_close.Click += new System.EventHandler(this.button_close_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 41);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(57, 13);
            this.label5.TabIndex = 38;
            this.label5.Text = "Chip Rate:";
            // 
            // comboBox_chipRate
            // 
            this.comboBox_chipRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_chipRate.FormattingEnabled = true;
            this.comboBox_chipRate.Items.AddRange(new object[] {
            "1.28 MHz"});
            this.comboBox_chipRate.Location = new System.Drawing.Point(75, 38);
            this.comboBox_chipRate.Name = "comboBox_chipRate";
            this.comboBox_chipRate.Size = new System.Drawing.Size(99, 21);
            this.comboBox_chipRate.TabIndex = 39;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(180, 41);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(23, 13);
            this.label8.TabIndex = 40;
            this.label8.Text = "SF:";
            // 
            // numericEdit1
            // 
            this.numericEdit1.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            this.numericEdit1.Enabled = false;
            this.numericEdit1.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("F0");
            this.numericEdit1.Location = new System.Drawing.Point(209, 38);
            this.numericEdit1.Name = "numericEdit1";
            this.numericEdit1.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit1.Range = new NationalInstruments.UI.Range(1D, double.PositiveInfinity);
            this.numericEdit1.Size = new System.Drawing.Size(51, 20);
            this.numericEdit1.TabIndex = 41;
            this.numericEdit1.Value = 16D;
            // 
            // checkBox_enableRx
            // 
            this.checkBox_enableRx.AutoSize = true;
            this.checkBox_enableRx.Location = new System.Drawing.Point(6, -1);
            this.checkBox_enableRx.Name = "checkBox_enableRx";
            this.checkBox_enableRx.Size = new System.Drawing.Size(202, 17);
            this.checkBox_enableRx.TabIndex = 0;
            this.checkBox_enableRx.Text = "Enable Rx Reference File Generation";
            this.checkBox_enableRx.UseVisualStyleBackColor = true;
            this.checkBox_enableRx.Visible = false;
            this.checkBox_enableRx.CheckedChanged += new System.EventHandler(this.checkBox_enableRx_CheckedChanged);
            // 
            // groupBox_rx
            // 
            this.groupBox_rx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_rx.Controls.Add(this.checkBox_de);
            this.groupBox_rx.Controls.Add(this.textBox_RFn);
            this.groupBox_rx.Controls.Add(this.label11);
            this.groupBox_rx.Controls.Add(this.numericEdit_tune);
            this.groupBox_rx.Controls.Add(this.numericUpDown_users);
            this.groupBox_rx.Controls.Add(this.label12);
            this.groupBox_rx.Controls.Add(this.button_RFn_browse);
            this.groupBox_rx.Controls.Add(this.label13);
            this.groupBox_rx.Controls.Add(this.checkBox_enableRx);
            this.groupBox_rx.Location = new System.Drawing.Point(12, 192);
            this.groupBox_rx.Name = "groupBox_rx";
            this.groupBox_rx.Size = new System.Drawing.Size(661, 70);
            this.groupBox_rx.TabIndex = 42;
            this.groupBox_rx.TabStop = false;
            this.groupBox_rx.Visible = false;
            // 
            // checkBox_de
            // 
            this.checkBox_de.AutoSize = true;
            this.checkBox_de.Enabled = false;
            this.checkBox_de.Location = new System.Drawing.Point(9, 49);
            this.checkBox_de.Name = "checkBox_de";
            this.checkBox_de.Size = new System.Drawing.Size(127, 17);
            this.checkBox_de.TabIndex = 16;
            this.checkBox_de.Text = "Enable Demodulation";
            this.checkBox_de.UseVisualStyleBackColor = true;
            this.checkBox_de.CheckedChanged += new System.EventHandler(this.checkBox_de_CheckedChanged);
            // 
            // textBox_RFn
            // 
            this.textBox_RFn.Enabled = false;
            this.textBox_RFn.Location = new System.Drawing.Point(41, 23);
            this.textBox_RFn.Name = "textBox_RFn";
            this.textBox_RFn.ReadOnly = true;
            this.textBox_RFn.Size = new System.Drawing.Size(172, 20);
            this.textBox_RFn.TabIndex = 15;
            this.textBox_RFn.TextChanged += new System.EventHandler(this.textBox_RFn_TextChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Enabled = false;
            this.label11.Location = new System.Drawing.Point(353, 26);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(35, 13);
            this.label11.TabIndex = 14;
            this.label11.Text = "Tune:";
            // 
            // numericEdit_tune
            // 
            this.numericEdit_tune.Enabled = false;
            this.numericEdit_tune.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6\'Hz\'", true);
            this.numericEdit_tune.Location = new System.Drawing.Point(394, 23);
            this.numericEdit_tune.Name = "numericEdit_tune";
            this.numericEdit_tune.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_tune.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_tune.Size = new System.Drawing.Size(113, 20);
            this.numericEdit_tune.TabIndex = 13;
            this.numericEdit_tune.ValueChanged += new System.EventHandler(this.numericEdit_tune_ValueChanged);
            // 
            // numericUpDown_users
            // 
            this.numericUpDown_users.Enabled = false;
            this.numericUpDown_users.Location = new System.Drawing.Point(292, 23);
            this.numericUpDown_users.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDown_users.Name = "numericUpDown_users";
            this.numericUpDown_users.Size = new System.Drawing.Size(55, 20);
            this.numericUpDown_users.TabIndex = 12;
            this.numericUpDown_users.ValueChanged += new System.EventHandler(this.numericUpDown_users_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Enabled = false;
            this.label12.Location = new System.Drawing.Point(249, 25);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(37, 13);
            this.label12.TabIndex = 4;
            this.label12.Text = "Users:";
            // 
            // button_RFn_browse
            // 
            this.button_RFn_browse.Enabled = false;
            this.button_RFn_browse.Location = new System.Drawing.Point(219, 21);
            this.button_RFn_browse.Name = "button_RFn_browse";
            this.button_RFn_browse.Size = new System.Drawing.Size(24, 21);
            this.button_RFn_browse.TabIndex = 3;
            this.button_RFn_browse.Text = "...";
            this.button_RFn_browse.UseVisualStyleBackColor = true;
            this.button_RFn_browse.Click += new System.EventHandler(this.button_RFn_browse_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Enabled = false;
            this.label13.Location = new System.Drawing.Point(6, 25);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(30, 13);
            this.label13.TabIndex = 1;
            this.label13.Text = "RFn:";
            // 
            // TDSCDMAAdvancedProperties
            // 
            this.AcceptButton = this.button_close;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(682, 231);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.groupBox_rx);
            this.Controls.Add(this.numericEdit1);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.comboBox_chipRate);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox_timeslots);
            this.Controls.Add(this.numericUpDown_L);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.numericEdit_Freq);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.numericEdit_PL);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_carrierName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TDSCDMAAdvancedProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Carrier Properties";
            this.Load += new System.EventHandler(this.TDSCDMAAdvancedProperties_Load);
            this.groupBox_timeslots.ResumeLayout(false);
            this.groupBox_timeslots.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_users)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_L)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_Freq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_PL)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit1)).EndInit();
            this.groupBox_rx.ResumeLayout(false);
            this.groupBox_rx.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_tune)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_users)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
