namespace DortaTor.Csa.UI.Controls
{
    using System;
    using System.Globalization;
    using System.Numerics;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Text box that shows <see cref="Value"/> in hexadecimal, e.g. 255 as "FF", and takes typed hexadecimal text
    /// (with or without "0x") as the new value.
    /// </summary>
    public class HexTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(BigInteger),
            typeof(HexTextBox),
            new FrameworkPropertyMetadata(BigInteger.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public HexTextBox()
        {
            this.Text = "0";
        }

        public BigInteger Value
        {
            get => (BigInteger)this.GetValue(ValueProperty);
            set => this.SetValue(ValueProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (TryParse(this.Text, out var value) && value != this.Value)
            {
                this.Value = value;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (HexTextBox)d;
            var value = (BigInteger)e.NewValue;

            // Text that already reads as the value (e.g. "0x00ff" while typing) is left as typed.
            if (!TryParse(box.Text, out var shown) || shown != value)
            {
                var hex = value.ToString("X", CultureInfo.InvariantCulture).TrimStart('0');
                box.Text = hex.Length == 0 ? "0" : hex;
            }
        }

        private static bool TryParse(string text, out BigInteger value)
        {
            var hex = (text ?? string.Empty).Trim();
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }

            // The leading 0 keeps the number positive whatever its top digit.
            value = BigInteger.Zero;
            return hex.Length > 0 && BigInteger.TryParse("0" + hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }
    }
}
