/*
 * Extends a Telerik toggle button with paired checked and unchecked dependency properties for an
 * image, a glyph and text content, plus a use-image flag and an image size override, all for a
 * template to bind to. ImageSize picks one pixel size across both images: a non-zero override
 * wins, otherwise each image's string form is searched for a size token from the lookup table, the
 * larger match is used, and 16 is the fallback. Both image defaults come from the same application
 * resource, looked up when the static fields initialize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.UI.Rad.Controls
{
    public class AceFluentToggleGlyphButton : RadToggleButton
    {
        [Description("The source of the image to display when the toggle button is unchecked.")]
        public ImageSource UnCheckedImageSource
        {
            get => GetValue(UnCheckedImageSourceProperty) as ImageSource;
            set => SetValue(UnCheckedImageSourceProperty, value);
        }

        [Description("The source of the image to display when the toggle button is checked.")]
        public ImageSource IsCheckedImageSource
        {
            get => GetValue(IsCheckedImageSourceProperty) as ImageSource;
            set => SetValue(IsCheckedImageSourceProperty, value);
        }

        [Description("The glyph to display as the image for the toggle button when it is unchecked.")]
        public String UnCheckedGlyph
        {
            get => GetValue(UnCheckedGlyphProperty).ToString();
            set => SetValue(UnCheckedGlyphProperty, value);
        }

        [Description("The glyph to display as the image for the toggle button when it is checked.")]
        public String IsCheckedGlyph
        {
            get => GetValue(IsCheckedGlyphProperty).ToString();
            set => SetValue(IsCheckedGlyphProperty, value);
        }

        [Description("The content to display for the toggle button when it is unchecked.")]
        public String UnCheckedContent
        {
            get => GetValue(UnCheckedContentProperty).ToString();
            set => SetValue(UnCheckedContentProperty, value);
        }

        [Description("The content to display for the toggle button when it is checked.")]
        public String IsCheckedContent
        {
            get => GetValue(IsCheckedContentProperty).ToString();
            set => SetValue(IsCheckedContentProperty, value);
        }

        /// <summary>
        /// FindResource runs once during static initialization and throws when the key is absent,
        /// so the resource must be in the application's resources before this type is first used;
        /// the checked and unchecked defaults are the same object.
        /// </summary>
        public static readonly DependencyProperty IsCheckedImageSourceProperty =
            DependencyProperty.Register("IsCheckedImageSource", typeof(ImageSource), typeof(AceFluentToggleGlyphButton),
                                        new PropertyMetadata(Application.Current.FindResource("DefaultImageButtonImage")));

        public static readonly DependencyProperty UnCheckedImageSourceProperty =
            DependencyProperty.Register("UnCheckedImageSource", typeof(ImageSource), typeof(AceFluentToggleGlyphButton),
                                        new PropertyMetadata(Application.Current.FindResource("DefaultImageButtonImage")));

        public static readonly DependencyProperty IsCheckedGlyphProperty =
            DependencyProperty.Register("IsCheckedGlyph", typeof(string), typeof(AceFluentToggleGlyphButton), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty UnCheckedGlyphProperty =
            DependencyProperty.Register("UnCheckedGlyph", typeof(string), typeof(AceFluentToggleGlyphButton), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsCheckedContentProperty =
            DependencyProperty.Register("IsCheckedContent", typeof(string), typeof(AceFluentToggleGlyphButton), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty UnCheckedContentProperty =
            DependencyProperty.Register("UnCheckedContent", typeof(string), typeof(AceFluentToggleGlyphButton), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Maps a size token to pixels for ImageSize; each instance builds its own copy, and the
        /// keys are lower-case, so matching against an image string is case-sensitive.
        /// </summary>
        private readonly Dictionary<String, Double> imageSizeLookup = new Dictionary<String, Double>()
        {
            ["16x16"] = 16.0,
            ["24x24"] = 24.0,
            ["32x32"] = 32.0,
        };

        [Description("String value of the desired RadGlyph to be used in the button.")]
        public bool UseImageAsSource
        {
            get => Boolean.TryParse(GetValue(UseImageAsSourceProperty).ToString(), out bool returnValue)
                ? returnValue
                : false;
            set => SetValue(UseImageAsSourceProperty, value);
        }

        public static readonly DependencyProperty UseImageAsSourceProperty =
            DependencyProperty.Register("UseImageAsSource", typeof(bool),
                typeof(AceFluentToggleGlyphButton), new FrameworkPropertyMetadata(false));

        [Description("A double value that can be used to override the default size of the image.")]
        public double ImageSizeOverride
        {
            // Parses the stored double's current-culture text back with the same culture; an
            // unparsable value reads as 24.
            get => Double.TryParse(GetValue(ImageSizeOverrideProperty).ToString(), out double returnValue)
                ? returnValue
                : 24.0;
            set => SetValue(ImageSizeOverrideProperty, value);
        }

        public static readonly DependencyProperty ImageSizeOverrideProperty =
            DependencyProperty.Register("ImageSizeOverride", typeof(double),
                typeof(AceFluentToggleGlyphButton), new FrameworkPropertyMetadata(24.0));

        public double ImageSize
        {
            get
            {
                // The override is registered as 24, so this returns 24 until ImageSizeOverride is
                // set to 0; only then are the images inspected.
                if (this.ImageSizeOverride != 0) return this.ImageSizeOverride;

                // FirstOrDefault yields the first table entry, in enumeration order, whose key
                // appears in the image's string, or a default pair whose Value is 0 when none
                // matches; this line reads the unchecked image and the next line the checked one.
                var checkSizeKey = imageSizeLookup.FirstOrDefault(size => this.UnCheckedImageSource.ToString().Contains(size.Key)).Value;
                var unCheckSizeKey = imageSizeLookup.FirstOrDefault(size => this.IsCheckedImageSource.ToString().Contains(size.Key)).Value;
                
                // Only the larger value is kept, so the order of the two lookups does not matter:
                // an unchecked "lock_24x24.png" and a checked "unlock_32x32.png" give 24 and 32,
                // and 32 is returned.
                var maxSize = Math.Max(checkSizeKey, unCheckSizeKey);

                // Zero means neither image matched any token, as with "lock_32X32.png" and its
                // upper-case X, so the getter falls through to 16.
                if (maxSize != 0) return maxSize;

                return 16.0;
            }
        }
    }
}
