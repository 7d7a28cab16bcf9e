/*
 * Extends a Telerik expander with four dependency properties, a chevron size, an image source, a
 * show-image flag and a can-expand flag, for a template or binding to read; the class itself does
 * nothing else with them. The image default is fetched from the application's resources when the
 * static fields initialize, so that resource must exist before the type is first used.
 */
namespace DortaTor.Csa.UI.Rad.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using Telerik.Windows.Controls;

    public class AceFluentExpander : RadExpander
    {
        [Description("Integer value for the font size of the expander drop down arrow.")]
        public int ExpanderChevronSize
        {
            // The 'as int?' unboxes the stored value and falls back to 16 only when it is not an
            // int.
            get => (GetValue(ExpanderChevronSizeProperty) as int?) ?? 16;
            set => SetValue(ExpanderChevronSizeProperty, value);
        }

        [Description("Boolean value indicating whether the image is shown.")]
        public bool ShowExpanderImage
        {
            // Same pattern for bools: a stored value that is not a bool reads as true, matching
            // the registered default.
            get => (GetValue(ShowExpanderImageProperty) as bool?) ?? true;
            set => SetValue(ShowExpanderImageProperty, value);
        }

        [Description("The source of the image to display.")]
        public ImageSource ExpanderImageSource
        {
            get => GetValue(ExpanderImageSourceProperty) as ImageSource;
            set => SetValue(ExpanderImageSourceProperty, value);
        }

        [Description("Boolean value indicating whether the image is shown.")]
        public bool CanExpand
        {
            get => (GetValue(CanExpandProperty) as bool?) ?? true;
            set => SetValue(CanExpandProperty, value);
        }

        public static readonly DependencyProperty ExpanderChevronSizeProperty =
            DependencyProperty.Register("ChevronSize", typeof(int), typeof(AceFluentExpander),
                                        new PropertyMetadata(16));
        
        public static readonly DependencyProperty ExpanderImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(AceFluentExpander),
                                        new PropertyMetadata(Application.Current.FindResource("DefaultImageButtonImage")));

        public static readonly DependencyProperty ShowExpanderImageProperty =
                DependencyProperty.Register("ShowExpanderImage", typeof(bool), typeof(AceFluentExpander),
                new PropertyMetadata(true));

        public static readonly DependencyProperty CanExpandProperty =
                DependencyProperty.Register("CanExpand", typeof(bool), typeof(AceFluentExpander),
                new PropertyMetadata(true));



    }
}
