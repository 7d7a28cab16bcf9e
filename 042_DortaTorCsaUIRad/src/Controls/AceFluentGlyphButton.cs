/*
 * Extends a Telerik button with dependency properties that a template can bind to: an image, a
 * glyph string, a flag choosing between them, a vertical-by-default orientation, and an image size
 * override. ImageSize turns these into one pixel size, taking a non-zero override first, then a
 * 16X16, 24X24 or 32X32 token in the image source's text, with 16 as the last resort.
 */
namespace DortaTor.Csa.UI.Rad.Controls
{
    using Telerik.Windows.Controls;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;
    using System.Windows.Controls;

    public class AceFluentGlyphButton : RadButton
    {
        [Description("The source of the image to display.")]
        public ImageSource ImageSource
        {
            get => GetValue(ImageSourceProperty) as ImageSource;
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Because this default is resolved from application resources during static
        /// initialization, a missing DefaultImageButtonImage key throws as soon as the class is
        /// first used, and every button without its own image shares that single object.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(AceFluentGlyphButton),
                                        new PropertyMetadata(Application.Current.FindResource("DefaultImageButtonImage")));

        [Description("String value of the desired RadGlyph to be used in the button.")]
        public String Glyph
        {
            get => GetValue(GlyphProperty).ToString();
            set => SetValue(GlyphProperty, value);
        }

        public static readonly DependencyProperty GlyphProperty =
            DependencyProperty.Register("Glyph", typeof(string),
                typeof(AceFluentGlyphButton), new FrameworkPropertyMetadata(string.Empty));

        [Description("String value of the desired RadGlyph to be used in the button.")]
        public bool UseImageAsSource
        {
            // A bool's text is True or False, which Boolean.TryParse accepts; anything unparsable
            // reads as false.
            get => Boolean.TryParse(GetValue(UseImageAsSourceProperty).ToString(), out bool returnValue)
                ? returnValue
                : false;
            set => SetValue(UseImageAsSourceProperty, value);
        }

        public static readonly DependencyProperty UseImageAsSourceProperty =
            DependencyProperty.Register("UseImageAsSource", typeof(bool),
                typeof(AceFluentGlyphButton), new FrameworkPropertyMetadata(false));

        [Description("Value indicating the orientation of the control template.")]
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), 
                                        typeof(AceFluentGlyphButton), 
                                        new FrameworkPropertyMetadata(Orientation.Vertical));


        [Description("A double value that can be used to override the default size of the image.")]
        public Double ImageSizeOverride
        {
            // Converting to text and back uses the current culture both ways, so the stored number
            // survives; on a parse failure the getter returns 24.
            get => Double.TryParse(GetValue(ImageSizeOverrideProperty).ToString(), out double returnValue) ? returnValue : 24.0;
            set => SetValue(ImageSizeOverrideProperty, value);
        }

        public static readonly DependencyProperty ImageSizeOverrideProperty =
            DependencyProperty.Register("ImageSizeOverride", typeof(double),
                typeof(AceFluentGlyphButton), new FrameworkPropertyMetadata(24.0));

        public Double ImageSize
        {
            get
            {
                // The token tests run in 16, 24, 32 order on the upper-cased text, so
                // "Icons/Open_24x24.png" skips the first test and returns 24, and text with no
                // token returns this 16.
                Double defaultSize = 16.0;
                
                // Since ImageSizeOverride defaults to 24, a button returns 24 here until the
                // override is set to exactly 0, and only then does the image's text decide.
                if (this.ImageSizeOverride != 0)
                {
                    return this.ImageSizeOverride;
                }
                else if (this.ImageSource.ToString().ToUpper().Contains("16X16"))
                {
                    return 16.0;
                }
                else if (this.ImageSource.ToString().ToUpper().Contains("24X24"))
                {
                    return 24.0;
                }
                else if (this.ImageSource.ToString().ToUpper().Contains("32X32"))
                {
                    return 32.0;
                }
                else
                {
                    return defaultSize;
                }
            }
        }
    }
}
