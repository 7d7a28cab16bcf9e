/*
 * A sealed WPF button with an image, a label, a label-visibility flag and a horizontal-layout flag
 * for its template to bind to. The image can be set directly or by naming a resource key in
 * ResourceCode, whose change callback resolves the key and copies a found ImageSource into
 * ImageSource. ImageSize derives a pixel size only from the image's string form, defaulting to 24.
 */
namespace DortaTor.Csa.UI.Rad.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public sealed class RadImageButton : Button
    {
        [Description("A Button with an image and a label that responds to a Click event.")]
        public RadImageButton()
        {
            // These are local values set at construction, and local values outrank style setters,
            // so a style cannot change this border, background or padding; only setting the
            // properties on the instance can.
            BorderThickness = new Thickness(0);
            Background = new SolidColorBrush(Colors.Transparent);
            Padding = new Thickness(0);
        }

        [Description("The source of the image to display.")]
        public ImageSource ImageSource
        {
            get => GetValue(ImageSourceProperty) as ImageSource;
            set => SetValue(ImageSourceProperty, value);
        }

        public double ImageSize
        {
            get
            {
                // Matches case-insensitively in 16, 24, 32 order, so "Print_16x16.png" gives 16
                // and a string with no token gives 24; there is no override property on this
                // class.
                if (ImageSource.ToString().ToUpper().Contains("16X16"))
                {
                    return 16.0;
                }
                else if (ImageSource.ToString().ToUpper().Contains("24X24"))
                {
                    return 24.0;
                }
                else if (ImageSource.ToString().ToUpper().Contains("32X32"))
                {
                    return 32.0;
                }
                else
                {
                    return 24.0;
                }
            }
        }
                   

        /// <summary>
        /// The default comes from application resources when the static fields initialize, and
        /// FindResource throws if the key is missing, so the resource must exist before the class
        /// is first used.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(RadImageButton),
                                        new PropertyMetadata(Application.Current.FindResource("DefaultImageButtonImage")));

        [Description("The key of the image resource to display.")]
        public string ResourceCode
        {
            get => GetValue(ResourceCodeProperty) as string;
            set => SetValue(ResourceCodeProperty, value);
        }

        /// <summary>
        /// Setting a code shows the image resource stored under that key, when one is found.
        /// </summary>
        public static readonly DependencyProperty ResourceCodeProperty =
            DependencyProperty.Register("ResourceCode", typeof(string), typeof(RadImageButton),
                                        new PropertyMetadata(null, OnResourceCodeChanged));

        private static void OnResourceCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadImageButton)d;
            // TryFindResource searches from this button upward through its resources and returns
            // null when nothing is found, so a null code, an unknown key, or a resource that is
            // not an ImageSource leaves the current image untouched; the callback only runs when
            // the code changes.
            if (e.NewValue is string code && button.TryFindResource(code) is ImageSource image)
            {
                button.ImageSource = image;
            }
        }

        [Description("The label to display.")]
        public string Label
        {
            get => GetValue(LabelProperty) as string;
            set => SetValue(LabelProperty, value);
        }

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(RadImageButton));

        [Description("Whether the label is visible.")]
        public bool IsLabelVisible
        {
            get => (bool)GetValue(IsLabelVisibleProperty);
            set => SetValue(IsLabelVisibleProperty, value);
        }

        public static readonly DependencyProperty IsLabelVisibleProperty =
            DependencyProperty.Register("IsLabelVisible", typeof(bool), typeof(RadImageButton), new PropertyMetadata(default(bool)));

        [Description("Whether the label is to the right of the image.")]
        public bool IsHorizontal
        {
            get => (bool)GetValue(IsHorizontalProperty);
            set => SetValue(IsHorizontalProperty, value);
        }
        public static readonly DependencyProperty IsHorizontalProperty =
            DependencyProperty.Register("IsHorizontal", typeof(bool), typeof(RadImageButton),
                                        new PropertyMetadata(default(bool)));
    }
}
