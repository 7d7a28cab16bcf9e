/*
 * Turns a controller attachment state into a 16x16 USB icon for WPF bindings. The icons are loaded
 * from application resources on the first conversion and cached in static fields that every
 * instance of the converter shares.
 */
namespace DortaTor.Csa.Hardware.UI.DataConverters
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using DortaTor.Csa.Hardware.Enumerations;

    [ValueConversion(typeof(ControllerAttachmentState), typeof(BitmapImage))]
    public class AttachmentStateToImageConverter : IValueConverter
    {
        private static BitmapImage grayUsb;

        private static BitmapImage greenUsb;

        private static BitmapImage redUsb;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private static BitmapImage yellowUsb;

        private static bool initDone;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ControllerAttachmentState controllerAttachmentState = ((ControllerAttachmentState)value);
            // The images are looked up on the first call rather than in a constructor, so
            // Application.Current and its resources exist by then. FindResource throws if a key is
            // missing, and initDone then stays false, so the next call retries the lookups.
            if (!initDone)
            {
                grayUsb = (BitmapImage)Application.Current.FindResource("UsbReleased_16x16");
                greenUsb = (BitmapImage)Application.Current.FindResource("Usb_active_16x16");
                redUsb = (BitmapImage)Application.Current.FindResource("UsbError_16x16");
                yellowUsb = (BitmapImage)Application.Current.FindResource("UsbWarning_16x16");
                initDone = true;
            }

            if (controllerAttachmentState == ControllerAttachmentState.Attached)
            {
                return greenUsb;
            }
            else if (controllerAttachmentState == ControllerAttachmentState.Detached)
            {
                return grayUsb;
            }
            else
            {
                // Any state other than Attached or Detached falls through to the red error icon.
                return redUsb;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding is one-way only, because an image cannot be mapped back to a state.
            throw new NotSupportedException();
        }
    }
}
