namespace DortaTor.Csa.App.Wpf.ManagePlugins.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// A internal converter to change camel cased enum values into friendly title values.
    /// </summary>
    public class EnumCamelCaseSplitterConverter : IValueConverter
    {
        /// <summary>
        /// Converts a camel cased value into a title cased string (to display on UI)
        /// </summary>
        ///
        /// <param name="value">Value to be converted</param>
        /// <param name="targetType">Type to which its to be converted</param>
        /// <param name="parameter">Parameter to be used on the converted value in the function (in our case we are not using)</param>
        /// <param name="culture">Culture information in the function</param>
        ///
        /// <returns>Returns the title cased text, or null if no value is given</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields null rather than an empty string, so a binding shows no text for
            // an unset value.
            if (value == null)
            {
                return null;
            }

            // Any value is accepted, not only enums, since the text comes from ToString before the
            // split.
            return value.ToString().CamelToTitleCase();
        }

        /// <summary>
        /// This function does reverse of convert function, which is not supported.
        /// </summary>
        ///
        /// <param name="value">Value which needs to be converted back</param>
        /// <param name="targetType">Type of the ENUM</param>
        /// <param name="parameter">Parameter to be used on the converted value in the function (in our case we are not using)</param>
        /// <param name="culture">culture information in the function.</param>
        ///
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one way, so a binding using this converter must be OneWay or OneTime
            // or the target update throws.
            throw new NotSupportedException();
        }
    }
}
