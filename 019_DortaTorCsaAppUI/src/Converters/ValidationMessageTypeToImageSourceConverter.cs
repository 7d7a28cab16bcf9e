/*
 * Picks the 16x16 icon resource that matches a validation message's severity for WPF bindings,
 * looking it up in the application resources.
 */
using DortaTor.Csa.Validation;
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace DortaTor.Csa.App.UI.Converters
{
    public class ValidationMessageTypeToImageSourceConverter : IValueConverter
    {
        #region IValueConverter interface implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a ValidationMessageType, null included, is shown with the
            // error icon.
            var messageType = (value is ValidationMessageType type) ? type : ValidationMessageType.Error;

            // Also the fallback for enum values that the switch does not list.
            var resourceKeyName = "Info_16x16";
            switch (messageType)
            {
                case ValidationMessageType.Information:
                    resourceKeyName = "Info_16x16";
                    break;

                case ValidationMessageType.Warning:
                    resourceKeyName = "Warning_16x16";
                    break;

                case ValidationMessageType.Error:
                    resourceKeyName = "Error_16x16";
                    break;
            }

            // FindResource needs Application.Current to be set and throws when the key is missing
            // from the application's resources.
            return Application.Current.FindResource(resourceKeyName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
        #endregion
    }
}
