// The program's start and its main form, which stood nowhere: the form lists the boards of
// boards\PublicBoards.xml; choosing one loads its chips and builds its tabs from the board's GUI schema files;
// the registers are read again, saved to or loaded from a file on the buttons.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread, for instance for the
        /// file dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new HSCDemoGUI());
        }
    }

    public class HSCDemoGUI : Form
    {
        private readonly InitializeApp app;
        private ComboBox comboBoxBoards;
        private System.Windows.Forms.Button buttonReadAll;
        private TabControl tabControl1;
        private ToolStripStatusLabel statusLabel;

        public HSCDemoGUI()
        {
            InitializeComponent();
            app = new InitializeApp();
            // The list is filled once; no board is selected, so there are no tabs until the user
            // picks one.
            comboBoxBoards.Items.AddRange(app.GetListOfBoards());
        }

        /// <summary>
        /// Makes the board active (its chips and registers load), builds its tabs and reads its registers.
        /// </summary>
        private void SelectBoard(Board board)
        {
            app.ActiveBoard = board;
            // Old tabs are dropped; each GUI file of the board is then deserialized as GUIObjects
            // and adds its tabs in file order.
            tabControl1.TabPages.Clear();
            if (board.GUI != null)
            {
                var serializer = new XmlSerializer(typeof(GUIObjects));
                foreach (string file in board.GUI)
                {
                    GUIObjects gui;
                    using (var reader = XmlReader.Create(file))
                    {
                        gui = (GUIObjects)serializer.Deserialize(reader);
                    }
                    foreach (Tab tab in gui.Tab)
                    {
                        TabPage page = tab.Initialize(board);
                        // HookHover walks all nested controls, so elements inside group boxes,
                        // tables and flow panels get the handler too.
                        HookHover(page);
                        tabControl1.TabPages.Add(page);
                    }
                }
            }
            // Runs after every tab is built, so each element is already subscribed to its
            // parameter when the values are read.
            board.ReadAllRegisters();
        }

        private void HookHover(Control control)
        {
            foreach (Control child in control.Controls)
            {
                var element = child as UIElement;
                if (element != null)
                    element.Hover += ElementHover;
                HookHover(child);
            }
        }

        private void ElementHover(object sender, EventArgs e)
        {
            // Param may be null; then the status text stays as it is.
            Parameter p = ((UIElement)sender).Param;
            if (p != null)
                statusLabel.Text = p.Name + ": " + p.Description;
        }

        private void comboBoxBoards_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectBoard((Board)comboBoxBoards.SelectedItem);
        }

        private void buttonReadAll_Click(object sender, EventArgs e)
        {
            // With no board chosen yet, Read all, Save and Load do nothing.
            if (app.ActiveBoard != null)
                app.ActiveBoard.ReadAllRegisters();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = "Register files (*.csv)|*.csv" })
            {
                // The dialog opens only when a board is active; the CSV filter only narrows the
                // dialog's list and does not check the chosen file.
                if (app.ActiveBoard != null && dialog.ShowDialog(this) == DialogResult.OK)
                    app.ActiveBoard.SaveToFile(dialog.FileName);
            }
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Register files (*.csv)|*.csv" })
            {
                if (app.ActiveBoard != null && dialog.ShowDialog(this) == DialogResult.OK)
                    app.ActiveBoard.LoadFromFile(dialog.FileName);
            }
        }

        private void InitializeComponent()
        {
            var panel = new Panel { Dock = DockStyle.Top, Height = 32 };
            var label1 = new Label { Text = "Board", AutoSize = true, Location = new System.Drawing.Point(8, 8) };
            comboBoxBoards = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(56, 4), Width = 220, Name = "comboBoxBoards" };
            comboBoxBoards.SelectedIndexChanged += comboBoxBoards_SelectedIndexChanged;
            buttonReadAll = new System.Windows.Forms.Button { Text = "Read all", Location = new System.Drawing.Point(290, 3), Width = 90, Name = "buttonReadAll" };
            buttonReadAll.Click += buttonReadAll_Click;
            var buttonSave = new System.Windows.Forms.Button { Text = "Save...", Location = new System.Drawing.Point(390, 3), Width = 90 };
            buttonSave.Click += buttonSave_Click;
            var buttonLoad = new System.Windows.Forms.Button { Text = "Load...", Location = new System.Drawing.Point(490, 3), Width = 90 };
            buttonLoad.Click += buttonLoad_Click;
            panel.Controls.AddRange(new Control[] { label1, comboBoxBoards, buttonReadAll, buttonSave, buttonLoad });
            tabControl1 = new TabControl { Dock = DockStyle.Fill, Name = "tabControl1" };
            var statusStrip1 = new StatusStrip();
            statusLabel = new ToolStripStatusLabel();
            statusStrip1.Items.Add(statusLabel);

            SuspendLayout();
            Controls.Add(tabControl1);
            Controls.Add(panel);
            Controls.Add(statusStrip1);
            ClientSize = new System.Drawing.Size(900, 640);
            Name = "HSCDemoGUI";
            Text = "HSC SPI";
            ResumeLayout(false);
        }
    }
}
