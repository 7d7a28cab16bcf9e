// The GUI schema classes that GUIX.cs and GUIObjects.cs name but that stood nowhere: tabs laid out by hand
// or in a flow, table cells, button register values and the controls for lists, NCOs, PLL bands, enables,
// reset blocks and numbers. Written from their callers in the same xsd style.
using System;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    /// <summary>
    /// A tab whose objects stand where their Location (in tens of pixels) puts them.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class TabManual : Tab
    {
        private GroupManualThing[] thingField;

        [System.Xml.Serialization.XmlElementAttribute("thing")]
        public GroupManualThing[] thing
        {
            get { return this.thingField; }
            set { this.thingField = value; this.RaisePropertyChanged("thing"); }
        }

        public override TabPage Initialize(Board b)
        {
            TabPage tabpage1 = this.NewTabpage();
            this.cc = tabpage1.Controls;
            foreach (GroupManualThing thing1 in this.thing)
            {
                UIElement thing2 = thing1.GuiObject.CreateElement(b);
                thing2.Location = new System.Drawing.Point(thing1.Location.X * 10, thing1.Location.Y * 10);
                this.cc.Add(thing2);
            }
            return tabpage1;
        }
    }

    /// <summary>
    /// A tab whose objects flow left to right and wrap.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class TabFlow : Tab
    {
        private GUIObject[] guiObjectField;

        [System.Xml.Serialization.XmlElementAttribute("GuiObject")]
        public GUIObject[] GuiObject
        {
            get { return this.guiObjectField; }
            set { this.guiObjectField = value; this.RaisePropertyChanged("GuiObject"); }
        }

        public override TabPage Initialize(Board b)
        {
            TabPage tabpage1 = this.NewTabpage();
            var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = System.Drawing.Color.Transparent };
            tabpage1.Controls.Add(flow);
            this.cc = flow.Controls;
            foreach (GUIObject guiObject in this.GuiObject)
            {
                this.cc.Add(guiObject.CreateElement(b));
            }
            return tabpage1;
        }
    }

    /// <summary>
    /// One cell of a GroupTable.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "GUISchema")]
    public class GroupTableThing : System.ComponentModel.INotifyPropertyChanged
    {
        private GUIObject guiObjectField;
        private int rowField;
        private int columnField;
        private int columnSpanField = 1;

        public GUIObject GuiObject
        {
            get { return this.guiObjectField; }
            set { this.guiObjectField = value; this.RaisePropertyChanged("GuiObject"); }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Row
        {
            get { return this.rowField; }
            set { this.rowField = value; this.RaisePropertyChanged("Row"); }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Column
        {
            get { return this.columnField; }
            set { this.columnField = value; this.RaisePropertyChanged("Column"); }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int ColumnSpan
        {
            get { return this.columnSpanField; }
            set { this.columnSpanField = value; this.RaisePropertyChanged("ColumnSpan"); }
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

    /// <summary>
    /// One register write of a Button: address and value as hex bytes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "GUISchema")]
    public class ButtonValue : System.ComponentModel.INotifyPropertyChanged
    {
        private byte[] addressField;
        private byte[] valueField;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "hexBinary")]
        public byte[] Address
        {
            get { return this.addressField; }
            set { this.addressField = value; this.RaisePropertyChanged("Address"); }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "hexBinary")]
        public byte[] Value
        {
            get { return this.valueField; }
            set { this.valueField = value; this.RaisePropertyChanged("Value"); }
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

    /// <summary>
    /// A parameter shown as a number box (NumberScroll).
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class Numeric : GUIControl
    {
        internal override UIElement CreateElement(Board board)
        {
            Parameter parameter = board.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new NumberScroll(parameter, this.Point, this.Size1, this.BackColor);
        }
    }

    /// <summary>
    /// A parameter with enumerated options, shown as a drop-down list.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class SelectionList : GUIControl
    {
        internal override UIElement CreateElement(Board board)
        {
            Parameter parameter = board.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new OptionElement(parameter, this.Point, this.Size1, this.BackColor, false);
        }
    }

    /// <summary>
    /// A parameter with enumerated options, shown as radio buttons.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class RadioList : GUIControl
    {
        internal override UIElement CreateElement(Board board)
        {
            Parameter parameter = board.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new OptionElement(parameter, this.Point, this.Size1, this.BackColor, true);
        }
    }

    /// <summary>
    /// A frequency tuning word set from a frequency shift and the DAC rate (NCOElement).
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class NCO : GUIControl
    {
        internal override UIElement CreateElement(Board board)
        {
            Parameter parameter = board.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new NCOElement(parameter, this.Point, this.Size1, this.BackColor);
        }
    }

    /// <summary>
    /// The PLL band parameter drawn over the VCO ranges of the bands, read from the CSV file at Path.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class PLLBandGraph : GUIControl
    {
        private string pathField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Path
        {
            get { return this.pathField; }
            set { this.pathField = value; this.RaisePropertyChanged("Path"); }
        }

        internal override UIElement CreateElement(Board board)
        {
            Parameter parameter = board.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new PLLBandGraphElement(parameter, this.Path, this.Point, this.Size1, this.BackColor);
        }
    }

    /// <summary>
    /// A one-bit enable shown as a lamp (Indicator): lit when enabled.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class EnableDisable : GUIControl
    {
        internal override UIElement CreateElement(Board board)
        {
            Parameter parameter = board.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new Indicator(parameter, this.Point, this.Size1, this.BackColor, Color.Lime, Color.DarkGreen);
        }
    }

    /// <summary>
    /// A reset block: a button that writes its register values.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "GUISchema")]
    public class RH6ResetBlock : Button
    {
    }
}
