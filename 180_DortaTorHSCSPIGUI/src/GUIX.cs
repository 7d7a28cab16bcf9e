using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    #region Generated Code (via XSD, but hand tweaked)
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="GUISchema")]
    [XmlInclude(typeof(SelectionList))]
    [XmlInclude(typeof(CheckBoxes))]
    [XmlInclude(typeof(RadioList))]
    [XmlInclude(typeof(Group))]
    [XmlInclude(typeof(GroupManual))]
    [XmlInclude(typeof(GroupTable))]
    [XmlInclude(typeof(GUIControl))]
    [XmlInclude(typeof(ChromiumStartup))]
    [XmlInclude(typeof(TitaniumAD9516))]
    [XmlInclude(typeof(Thermometer))]
    [XmlInclude(typeof(NCO))]
    [XmlInclude(typeof(PLLBandGraph))]
    [XmlInclude(typeof(Numeric))]
    [XmlInclude(typeof(Button))]
    [XmlInclude(typeof(RH6ResetBlock))]
    [XmlInclude(typeof(EnableDisable))]
    public abstract class GUIObject : System.ComponentModel.INotifyPropertyChanged {
        
        private string backgroundColorField;

        private System.Drawing.Point point;

        private Color background;

        internal abstract UIElement CreateElement(Board board);
        
        public string BackgroundColor {
            get {
                return this.backgroundColorField;
            }
            set {
                this.backgroundColorField = value;
                this.RaisePropertyChanged("BackgroundColor");
            }
        }

       public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        protected Color BackColor {
            get {
                return this.background;
            }
            set {
                this.background = value;
            }
        }

        protected System.Drawing.Point Point {
            get {
                return this.point;
            }
        }

        internal void ConvertStrings() {
            if (this.BackgroundColor != null) {
                this.BackColor = Color.FromName(this.BackgroundColor);
                return;
            }
            this.BackColor = Color.Transparent;
        }
    }
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="GUISchema")]
    [XmlInclude(typeof(SelectionList))]
    [XmlInclude(typeof(CheckBoxes))]
    [XmlInclude(typeof(RadioList))]
    [XmlInclude(typeof(ChromiumStartup))]
    [XmlInclude(typeof(TitaniumAD9516))]
    [XmlInclude(typeof(Thermometer))]
    [XmlInclude(typeof(NCO))]
    [XmlInclude(typeof(PLLBandGraph))]
    [XmlInclude(typeof(Numeric))]
    [XmlInclude(typeof(Button))]
    [XmlInclude(typeof(RH6ResetBlock))]
    [XmlInclude(typeof(EnableDisable))]
    public abstract class GUIControl : GUIObject {
        
        private Size sizeField;
        
        private string formulaField;
        
        private string parameterField;
        
        private string chipField;

        private System.Drawing.Size size;
        
        /// <remarks/>
        public Size Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
                this.RaisePropertyChanged("Size");
            }
        }
        
        /// <remarks/>
        public string Formula {
            get {
                return this.formulaField;
            }
            set {
                this.formulaField = value;
                this.RaisePropertyChanged("Formula");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
                this.RaisePropertyChanged("Parameter");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Chip {
            get {
                return this.chipField;
            }
            set {
                this.chipField = value;
                this.RaisePropertyChanged("Chip");
            }
        }

        protected System.Drawing.Size Size1 {
            get {
                return this.size;
            }
        }

        internal new void ConvertStrings() {
            this.size.Height = this.Size.Height * 10;
            this.size.Width = this.Size.Width * 10;
            base.ConvertStrings();
        }
    }
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="GUISchema")]
    public class Button : GUIControl {
        
        private string labelField;
        
        private bool readAllField;
        
        private bool readAllFieldSpecified;
        
        private ButtonValue[] valueField;

        internal override UIElement CreateElement(Board board) {
            this.ConvertStrings();
            return new ButtonElement(board.GetChip(this.Chip), this.Label, this.Point, this.Size1, this.BackColor, this.Value, this.ReadAll);
        }

        /// <remarks/>
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("Label");
            }
        }
        
        /// <remarks/>
        public bool ReadAll {
            get {
                return this.readAllField;
            }
            set {
                this.readAllField = value;
                this.RaisePropertyChanged("ReadAll");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReadAllSpecified {
            get {
                return this.readAllFieldSpecified;
            }
            set {
                this.readAllFieldSpecified = value;
                this.RaisePropertyChanged("ReadAllSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Value")]
        public ButtonValue[] Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="GUISchema")]
    public class CheckBoxes : GUIControl {

        internal override UIElement CreateElement(Board board) {
            Parameter parameter = board.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new PageElement(parameter, this.Point, this.Size1, this.BackColor);
        }
    }

    #endregion

    #region Generic Code (to setup PSG objects, and communicate with SU)
    public class UIElement : UserControl
    {
        /// <summary>
        /// Default Constructor: automatically called by all subclasses as base().
        /// </summary>
        /// 
        public UIElement()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UIElement
            // 
            this.Name = "UIElement";
            this.Margin = new System.Windows.Forms.Padding(0);

            this.MouseEnter += new EventHandler(OnHovering);
            this.ResumeLayout(false);
        }


        public event EventHandler<EventArgs> Hover;
        public Parameter Param { get; protected set; }
        protected Color DefBackColor { get; set; }

        protected virtual void OnHovering(object sender, EventArgs e)
        {
            if (Hover != null)
                Hover(this, e);

        }
    }

    public sealed class ButtonElement : UIElement 
    {
        readonly Chip c;
        readonly ButtonValue[] values;
        readonly bool ReadAll;

        internal ButtonElement(Chip c, string n, System.Drawing.Point p, System.Drawing.Size s, Color cl, ButtonValue[] values, bool readAll)
        {
            this.c = c;
            this.values = values;
            this.Size = s;
            this.Location = p;
            this.InitializeComponent();
            this.BackColor = cl;
            this.ReadAll = readAll;
            CheckForIllegalCrossThreadCalls = true;
            this.button1.Text = n;
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            
            ushort addr;
            IList<ushort> ChipRegister = c.getListOfRegisters();

            foreach (ButtonValue v in values)
            {
                addr = (ushort)(BytesToNumeric.BigEndianArrayToUInt32(v.Address));
                c.WriteAddress(addr, BytesToNumeric.BigEndianArrayToUInt32(v.Value));

                if (ChipRegister.Contains(addr))
                    c.ReadAddress(addr);
            }

            if (ReadAll)
                c.ReadAllRegisters();
        }


        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1.ForeColor = System.Drawing.Color.Black;
            this.button1.Location = new System.Drawing.Point(3, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(144, 144);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.Button1_Click);
            // 
            // ButtonElement
            // 
            this.Controls.Add(this.button1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ButtonElement";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Click += new System.EventHandler(this.Button1_Click);
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.Button button1;
    }
    #endregion
}
