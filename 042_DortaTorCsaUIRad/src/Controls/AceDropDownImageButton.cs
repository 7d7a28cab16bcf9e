/*
 * Extends a Telerik drop-down button with dependency properties for an image, a glyph string, a
 * use-image flag, an orientation and an image size override, which a control template or binding
 * can read. ImageSize turns these into one display size: a non-zero override wins, otherwise a
 * size token in the image source's string form picks 16, 24 or 32, and anything else gives 16. The
 * image default is looked up in the application's resources when the static registrations run, on
 * first use of the class.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Linq;

namespace DortaTor.Csa.UI.Rad.Controls
{
    public class AceDropDownImageButton : RadDropDownButton
    {
        [Description("The source of the image to display.")]
        public ImageSource ImageSource
        {
            get => GetValue(ImageSourceProperty) as ImageSource;
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// FindResource throws when the key is not found, so Application.Current must exist and
        /// hold a DefaultImageButtonImage resource before this type is first touched; every
        /// instance without its own image then shares that one default object.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(AceDropDownImageButton),
                                        new PropertyMetadata(Application.Current.FindResource("DefaultImageButtonImage")));

        [Description("String value of the desired RadGlyph to be used in the button.")]
        public String Glyph
        {
            get => GetValue(GlyphProperty).ToString();
            set => SetValue(GlyphProperty, value);
        }

        public static readonly DependencyProperty GlyphProperty =
            DependencyProperty.Register("Glyph", typeof(string),
                typeof(AceDropDownImageButton), new FrameworkPropertyMetadata(string.Empty));

        [Description("String value of the desired RadGlyph to be used in the button.")]
        public bool UseImageAsSource
        {
            // Round-trips the stored bool through its string form, True or False; a value that
            // does not parse reads as false.
            get => Boolean.TryParse(GetValue(UseImageAsSourceProperty).ToString(), out bool returnValue)
                ? returnValue
                : false;
            set => SetValue(UseImageAsSourceProperty, value);
        }

        public static readonly DependencyProperty UseImageAsSourceProperty =
            DependencyProperty.Register("UseImageAsSource", typeof(bool),
                typeof(AceDropDownImageButton), new FrameworkPropertyMetadata(false));

        [Description("Value indicating the orientation of the control template.")]
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation),
                                        typeof(AceDropDownImageButton),
                                        new FrameworkPropertyMetadata(Orientation.Vertical));


        [Description("A double value that can be used to override the default size of the image.")]
        public Double ImageSizeOverride
        {
            // The number is written and parsed with the current culture, so a stored 20.5 reads
            // back as 20.5; a value that fails to parse reads as 24.
            get => Double.TryParse(GetValue(ImageSizeOverrideProperty).ToString(), out double returnValue)
                ? returnValue
                : 24.0;
            set => SetValue(ImageSizeOverrideProperty, value);
        }

        public static readonly DependencyProperty ImageSizeOverrideProperty =
            DependencyProperty.Register("ImageSizeOverride", typeof(double),
                typeof(AceDropDownImageButton), new FrameworkPropertyMetadata(24.0));

        public Double ImageSize
        {
            get
            {
                // The tests below upper-case the image source's string form, so matching ignores
                // case and runs in 16, 24, 32 order: ".../Save_32x32.png" returns 32, a string
                // holding both 16X16 and 32X32 returns 16, and one with no token returns this 16.
                Double defaultSize = 16.0;

                // With the registered default of 24, this branch returns 24 unless
                // ImageSizeOverride has been set to 0; only a zero override lets the image source
                // decide.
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
