using System;
using System.Windows.Forms;
using System.ComponentModel;
using DortaTor.HSC.SPI.GUI;
using DortaTor.HSC.SPI.Backend;
using System.Xml.Serialization;
namespace DortaTor.HSC.SPI.GUI
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "GUISchema")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "GUISchema", IsNullable = false)]
    public class GUIObjects : System.ComponentModel.INotifyPropertyChanged
    {

        private Tab[] tabField;

        private float versionField;

        [System.Xml.Serialization.XmlElementAttribute("Tab")]
        public Tab[] Tab
        {
            get
            {
                return this.tabField;
            }
            set
            {
                this.tabField = value;
                this.RaisePropertyChanged("Tab");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
                this.RaisePropertyChanged("Version");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TabManual))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TabFlow))]
    public abstract class Tab : System.ComponentModel.INotifyPropertyChanged
    {

        private string nameField;

        private string backgroundImageField;

        [System.NonSerialized()]
        protected System.Windows.Forms.Control.ControlCollection cc;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackgroundImage
        {
            get
            {
                return this.backgroundImageField;
            }
            set
            {
                this.backgroundImageField = value;
                this.RaisePropertyChanged("BackgroundImage");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public abstract TabPage Initialize(DortaTor.HSC.SPI.Backend.Board b);

        protected System.Windows.Forms.TabPage NewTabpage()
        {
            TabPage tabpage1 = new TabPage();
            tabpage1.Name = this.Name;
            tabpage1.Text = this.Name;
            tabpage1.Size =  new System.Drawing.Size(142, 124);
            tabpage1.UseVisualStyleBackColor = true;
            tabpage1.AutoScroll = false;
            tabpage1.BackColor = System.Drawing.Color.SteelBlue;
            if(!String.IsNullOrEmpty(this.BackgroundImage))
            {
                tabpage1.BackgroundImage = System.Drawing.Image.FromFile(this.BackgroundImage);
                tabpage1.BackgroundImageLayout = ImageLayout.None;
            }
            return tabpage1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class Size : System.ComponentModel.INotifyPropertyChanged
    {

        private int widthField;

        private int heightField;

        public int Width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
                this.RaisePropertyChanged("Width");
            }
        }

        public int Height
        {
            get
            {
                return this.heightField;
            }
            set
            {
                this.heightField = value;
                this.RaisePropertyChanged("Height");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GroupTable))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GroupManual))]
    public abstract class Group : GUIObject
    {

        private string nameField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class GroupTable : Group
    {

        private GroupTableThing[] thingField;

        [System.Xml.Serialization.XmlElementAttribute("thing")]
        public GroupTableThing[] thing
        {
            get
            {
                return this.thingField;
            }
            set
            {
                this.thingField = value;
                this.RaisePropertyChanged("thing");
            }
        }

        internal override UIElement CreateElement(DortaTor.HSC.SPI.Backend.Board b) 
        {
            this.ConvertStrings();
            TableGroupElement groupBox1 = new TableGroupElement(this.Point, BackColor, this.Name);
            UIElement thing2;
            foreach (GroupTableThing thing1 in this.thing ?? new GroupTableThing[0])
            {
                thing2 = thing1.GuiObject.CreateElement(b);
                groupBox1.AddUIElement(thing2, thing1.Row, thing1.Column, thing1.ColumnSpan);
            }
            return groupBox1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class GroupManual : Group
    {

        private GroupManualThing[] thingField;

        [System.Xml.Serialization.XmlElementAttribute("thing")]
        public GroupManualThing[] thing
        {
            get
            {
                return this.thingField;
            }
            set
            {
                this.thingField = value;
                this.RaisePropertyChanged("thing");
            }
        }

        internal override UIElement CreateElement(DortaTor.HSC.SPI.Backend.Board b)
        {
            this.ConvertStrings();
            ManualGroupElement groupBox1 = new ManualGroupElement(this.Point, BackColor, this.Name);
            UIElement thing2;
            foreach (GroupManualThing thing1 in this.thing ?? new GroupManualThing[0])
            {
                thing2 = thing1.GuiObject.CreateElement(b);
                thing2.Location = new System.Drawing.Point(thing1.Location.X * 10, thing1.Location.Y * 10);
                groupBox1.AddUIElement(thing2);
            }
            return groupBox1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="GUISchema")]
    public class GroupManualThing : System.ComponentModel.INotifyPropertyChanged {
        
        private Point locationField;
        
        private GUIObject guiObjectField;
        
        public Point Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
                this.RaisePropertyChanged("Location");
            }
        }
        
        public GUIObject GuiObject {
            get {
                return this.guiObjectField;
            }
            set {
                this.guiObjectField = value;
                this.RaisePropertyChanged("GuiObject");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class Point : System.ComponentModel.INotifyPropertyChanged
    {

        private int xField;

        private int yField;

        public int X
        {
            get
            {
                return this.xField;
            }
            set
            {
                this.xField = value;
                this.RaisePropertyChanged("X");
            }
        }

        public int Y
        {
            get
            {
                return this.yField;
            }
            set
            {
                this.yField = value;
                this.RaisePropertyChanged("Y");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
