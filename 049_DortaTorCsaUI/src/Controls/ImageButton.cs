/*
 * Defines a WPF button that shows an image with an optional label and keeps its settings in
 * dependency properties, so they can be bound and styled. The constructor removes the border and
 * padding, makes the background transparent and subscribes to enabled-state changes, which fade
 * the button. ImageSize works out a pixel size from the text of the image source. The default
 * image comes from a resource looked up in the current application.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;

namespace DortaTor.Csa.UI.Controls
{
    /// <summary>
    /// A Button containg an image and a label that exposes the Click event to process user interaction.
    /// </summary>
    public sealed class ImageButton : Button
    {
        /// <summary>
        /// The zero border and padding and the transparent background leave only the content
        /// visible. The IsEnabledChanged subscription keeps the opacity in step with the enabled
        /// state.
        /// </summary>
        [Description("A Button with an image and a label that responds to a Click event.")]
        public ImageButton()
        {
            this.BorderThickness = new Thickness(0);
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(IsEnabledChangedEventHandler);
            this.Padding = new Thickness(0);
        }

        [Description("The source of the image to display.")]
        public ImageSource ImageSource
        {
            get { return GetValue(ImageSourceProperty) as ImageSource; }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Upper-cases the image source's text and tests it for "16X16", then "24X24", then
        /// "32X32", returning the first match. For example, "icons/32x32/save.png" fails the first
        /// two tests and returns 32, while a source with no size marker returns 24.
        /// </summary>
        public double ImageSize
        {
            get
            {
                if (ImageSource.ToString().ToUpper(CultureInfo.CurrentCulture).Contains("16X16")) return 16;
                if (ImageSource.ToString().ToUpper(CultureInfo.CurrentCulture).Contains("24X24")) return 24;
                if (ImageSource.ToString().ToUpper(CultureInfo.CurrentCulture).Contains("32X32")) return 32;

                return 24;
            }
        }

        [Description("The label to display.")]
        public string Label
        {
            get { return GetValue(LabelProperty) as string; }
            set { SetValue(LabelProperty, value); }
        }

        [Description("Whether the label is visible.")]
        public bool IsLabelVisible
        {
            get { return (bool)GetValue(IsLabelVisibleProperty); }
            set { SetValue(IsLabelVisibleProperty, value); }
        }

        [Description("Whether the label is to the right of the image.")]
        public bool IsHorizontal
        {
            get { return (bool)GetValue(IsHorizontalProperty); }
            set { SetValue(IsHorizontalProperty, value); }
        }

        /// <summary>
        /// Change appearance when enabled changes.
        /// </summary>
        /// <param name="sender">Object that sent event.</param>
        /// <param name="args">Arguments for this event.</param>
        private void IsEnabledChangedEventHandler(object sender, DependencyPropertyChangedEventArgs args)
        {
            // A disabled button is drawn at 35% opacity, and enabling it again restores full
            // opacity.
            this.Opacity = this.IsEnabled ? 1.0 : 0.35;
        }

        /// <summary>
        /// The default image is looked up once, when the static fields are initialized, so every
        /// button without its own ImageSource shares that one resource.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(Application.Current.FindResource("DefaultImageButtonImage")));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(ImageButton));
        public static readonly DependencyProperty IsLabelVisibleProperty = DependencyProperty.Register("IsLabelVisible", typeof(bool), typeof(ImageButton), new PropertyMetadata(false));
        public static readonly DependencyProperty IsHorizontalProperty = DependencyProperty.Register("IsHorizontal", typeof(bool), typeof(ImageButton), new PropertyMetadata(false));
    }
}
