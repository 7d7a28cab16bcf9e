/*
 * Code-behind for a control whose handler rebinds a TextBox's Text to its InputBlock's Value,
 * using a converter chosen by the block's InputStyle.
 */
namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.UI.Converters;

    /// <summary>
    /// Interaction logic for InputBlockView.xaml.
    /// </summary>
    public partial class InputBlockView : UserControl
    {
        public InputBlockView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Works only on the TextBox that raised the event and its DataContext; other senders fail
        /// at the cast.
        /// </summary>
        private void ApplyInputBlockConverter(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            InputBlock inputBlock = textBox?.DataContext as InputBlock;

            IValueConverter converter;
            if (inputBlock != null && inputBlock.InputStyle == TextFormat.Frequency)
            {
                converter = Activator.CreateInstance(typeof(FrequencyConverter)) as IValueConverter;
            }
            else if (inputBlock != null && inputBlock.InputStyle == TextFormat.Numeric)
            {
                converter = Activator.CreateInstance(typeof(NumericConverter)) as IValueConverter;
            }
            else
            {
                // Without an InputBlock, or for any other style, the handler exits and the TextBox
                // keeps its existing binding.
                return;
            }

            // Both converters get the same parameter, so a block with DecimalPlaces 2 formats to
            // two places either way.
            var parameter = new NumericConverterParameter
            {
                DecimalPlaces = inputBlock.DecimalPlaces
            };

            Binding binding = new Binding("Value")
            {
                Mode = BindingMode.TwoWay,
                ValidatesOnDataErrors = true,
                Converter = converter,
                ConverterParameter = parameter
            };

            // This replaces whatever binding Text already had, so edits flow back to Value through
            // the converter.
            textBox.SetBinding(TextBox.TextProperty, binding);
        }
    }
}
