using System.Drawing;
using System.Windows.Forms;

namespace DortaTor.HSC.SPI.GUI
{
    /// <summary>
    /// Encapsulation of the manual mode element
    /// is represented with a group similar to
    /// the UIParameter for defining the 'window'
    /// elements are put into the panel
    /// </summary>
    internal class ManualGroupElement : UIElement
    {
        /// <summary>
        /// This is the inner panel's collection, set once by Manual in the constructor, so added
        /// elements go into the panel, not straight into the group box.
        /// </summary>
        Control.ControlCollection cc;

        private GroupBox groupBox1;

        public ManualGroupElement(System.Drawing.Point point, Color color, string name)
        {
            //set the presentation stuff
            InitializeComponent();
            // This must run after InitializeComponent, because it adds the panel to groupBox1,
            // which is created there.
            Manual();
            Location = point;
            groupBox1.Name = name;
            groupBox1.Text = name;
            groupBox1.BackColor = color;
        }

        internal void AddUIElement(UIElement uie)
        {
            cc.Add(uie);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            groupBox1 = new System.Windows.Forms.GroupBox();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.AutoSize = true;
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.ForeColor = Color.White;
            groupBox1.Location = new System.Drawing.Point(0, 0);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(120, 60);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "groupBox1";
            // 
            // ManualGroupElement
            // 
            AutoSize = true;
            Controls.Add(groupBox1);
            Name = "ManualGroupElement";
            Size = new System.Drawing.Size(120, 60);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Component Designer generated code

        /// <summary>
        /// parent in which other UI elements are put into
        /// </summary>
        private void Manual()
        {
            // The panel grows and shrinks with its children so the auto-sized group box fits them. It is
            // not docked: Mono sizes an auto-sized group box by a docked panel's current size.
            var panel = new Panel {AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = new System.Drawing.Point(3, 16)};
            groupBox1.Controls.Add(panel);

            cc = panel.Controls;
        }
    }
}
