/*
 * Converts a controller operation state into a red or green USB icon for WPF bindings. Both images
 * are fetched from application resources on first use and cached in static fields shared across
 * all instances.
 */
namespace DortaTor.Csa.Hardware.UI.DataConverters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using DortaTor.Csa.Hardware.Enumerations;

    /// <summary>
    /// Maps the operation state to an icon: only ErrorOccurred gives red, and every other state gives
    /// green.
    /// </summary>
    [ValueConversion(typeof(ControllerOperationState), typeof(BitmapImage))]
    public class OperationStateToImageConverter : IValueConverter
    {
        private static BitmapImage redUsb;

        private static BitmapImage greenUsb;

        private static bool initDone;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ControllerOperationState controllerOperationState = (ControllerOperationState)value;

            // Resources are resolved on the first conversion, when the application exists. The
            // flag is set only after both lookups succeed, so a failed lookup is retried on the
            // next call.
            if (!initDone)
            {
                redUsb = (BitmapImage)Application.Current.FindResource("RedUsb");
                greenUsb = (BitmapImage)Application.Current.FindResource("GreenUsb");

                initDone = true;
            }

            if (controllerOperationState == ControllerOperationState.ErrorOccurred)
            {
                return redUsb;
            }
            else
            {
                return greenUsb;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back from an icon to a state is not supported.
            throw new NotSupportedException();
        }
    }
}
