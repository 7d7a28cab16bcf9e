/*
 * An LED block whose displayed colour comes from the text held in a string block property, or from
 * a colour set directly. The conversions run in one direction: colour text is parsed into a Color.
 * Setting the Color writes its text back into the property's ExtendedData, raises change
 * notifications and builds a solid brush and a radial gradient brush from it. When the property's
 * binding or value changes, its ExtendedData is pushed through the same path. Serialization saves
 * the label, the solid-brush flag and the colour text as XML attributes, and deserialization
 * restores them through the property setters.
 */
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class ColorBoundLEDBlock : Block
    {
        /// <summary>
        /// Its ExtendedData carries the colour as text, which is read in the change handlers and
        /// rewritten whenever CustomColor is set.
        /// </summary>
        private readonly BlockProperty<string> colorBoundLEDProperty;
        private string label = "LED Indicator";
        private string customColorString;
        private Color customColor;
        private SolidColorBrush customSolidBrush;
        private RadialGradientBrush customGradientBrush;

        public ColorBoundLEDBlock()
        {
            DisplayName = "Color Bound LED";

            colorBoundLEDProperty = AddProperty<string>("ColorBoundLEDProperty", "#FF708090");

            // Going through the setter rather than the field means ExtendedData is filled and both
            // brushes exist from construction on.
            CustomColor = Colors.SlateGray;
        }

        public bool IsSolidBrush {get;set;}
        public string CustomColorString
        {
            get
            {
                return customColorString;
            }
            set
            {
                customColorString = value;
                OnPropertyChanged("CustomColorString");

                // ColorConverter throws on text it cannot parse. Because the field is set and the
                // notification raised first, a failed parse leaves the new text stored while the
                // colour stays as it was.
                CustomColor = (Color)ColorConverter.ConvertFromString(customColorString);
            }
        }
        public Color CustomColor { get { return customColor; } 
            set 
            { 
                customColor = value;
                // Color.ToString gives the #AARRGGBB form, so ExtendedData always holds text that
                // CustomColorString can parse back.
                colorBoundLEDProperty.ExtendedData = value.ToString();
                OnPropertyChanged("CustomColor");

                CustomSolidBrush = new SolidColorBrush { Color = customColor }; //solid color

                // Each channel c becomes c*2/3 + 0x55 with integer division, giving a value from
                // 0x55 to 0xFF, so the byte cast cannot overflow. For a red of 0x70 (112): 224/3 =
                // 74, plus 85 gives 159. The result is a lighter tint of the same hue, and alpha
                // is forced opaque.
                Color gradCenter = Color.FromArgb(0xFF, (byte)(customColor.R * 2 / 3 + 0x55), (byte)(customColor.G * 2 / 3 + 0x55), 
                    (byte)(customColor.B * 2 / 3 + 0x55));

                //gradient brush
                CustomGradientBrush = new RadialGradientBrush
                {
                    GradientStops = new GradientStopCollection() // Gradient stops are required. If a brush does not have gradient stops, it is rendered as if its opacity is zero.
                    {
                        // Define gradient stop collections by assigning each an offset and a color. The color values of each 
                        // gradient stop fill the area between that offset and the offset of the subsequent gradient stop.

                        //make lighter pixel
                        new GradientStop(Colors.White, 0.05),
                        new GradientStop(gradCenter, .8),

                        // Outer color
                        new GradientStop(customColor, 1.0),
                    }
                };
            }
        }
        public SolidColorBrush CustomSolidBrush { get { return customSolidBrush; } 
            set
            {
                customSolidBrush = value;
                OnPropertyChanged("CustomSolidBrush");
            }
        }
        public RadialGradientBrush CustomGradientBrush { get { return customGradientBrush; }
            set
            {
                customGradientBrush = value;
                OnPropertyChanged("CustomGradientBrush");
            }
        }


        public override string BlockCategory
        {
            get { return "LED Blocks"; }
        }

        public override string Description
        {
            get { return "An LED that can be bound to a color property, or display an unbound color."; }
        }

        public override double DefaultHeight
        {
            // The height comes from an application resource, so FindResource throws if that key is
            // absent, and the resource must box a double for the cast to succeed.
            get { return (double)Application.Current.FindResource("smallBlockHeight"); }
        }

        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("largeBlockWidth"); }
        }

        public override Type PropertiesEditorType
        {
            get { return typeof(ColorBoundLEDPropertiesEditor); }
        }

        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        #region Simulation properties

        public BlockProperty<string> ColorBoundLEDProperty { get { return colorBoundLEDProperty; } }

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
                OnPropertyChanged("Label");
            }
        }

        #endregion

        protected override void DoCalculateOutputs()
        {

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Property Changed Notifications

        protected override void PropertyBindingChanged(BlockProperty blockProperty)
        {
            // Only changes to this block's own colour property are handled here. The colour is
            // refreshed before the base class handles the change.
            if (Object.Equals(blockProperty, colorBoundLEDProperty))
            {
                CustomColorString = colorBoundLEDProperty.ExtendedData; //goal is to change Custom Color to this string
            }

            base.PropertyBindingChanged(blockProperty);
        }

        protected override void PropertyValueChanged(BlockProperty blockProperty)
        {
            // This is the same refresh as the binding case, so a new value and a new binding both
            // redraw the LED.
            if (Object.Equals(blockProperty, colorBoundLEDProperty))
            {
                CustomColorString = colorBoundLEDProperty.ExtendedData; //goal is to change Custom Color to this string
            }

            base.PropertyValueChanged(blockProperty);
        }

        #endregion

        #region Serialization
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.AddAttribute("Label", Label);
                info.AddAttribute("IsSolidBrush", IsSolidBrush.ToString());
                // The saved text comes from CustomColor rather than CustomColorString, so it is
                // always the normalised #AARRGGBB form even if the colour was entered by name.
                info.AddAttribute("CustomBrushColorString", CustomColor.ToString());
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                Label = info.AttributeValue("Label", Label);            
                IsSolidBrush = info.AttributeValue("IsSolidBrush", IsSolidBrush);

                // The text for yellow is passed as the fallback for this read.
                string d = info.AttributeValue("CustomBrushColorString", Colors.Yellow.ToString()); //gets string
                // This assignment rebuilds both brushes and rewrites ExtendedData through the
                // CustomColor setter.
                CustomColor = (Color)ColorConverter.ConvertFromString(d); //changes string to Color

                CustomSolidBrush = new SolidColorBrush { Color = CustomColor }; //solid color
            }
        }

        #endregion Serialization

    }
}
