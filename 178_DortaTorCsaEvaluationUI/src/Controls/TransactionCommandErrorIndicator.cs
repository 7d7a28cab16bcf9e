using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DortaTor.Csa.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Controls
{
    /// <summary>
    /// A red mark laid over a button while the <see cref="TransactionCommandViewModel"/> in its DataContext
    /// holds an error; the tooltip gives the error and a click dismisses it.
    /// </summary>
    public class TransactionCommandErrorIndicator : ContentControl
    {
        public TransactionCommandErrorIndicator()
        {
            Width = 16;
            Height = 16;
            Content = new Border
            {
                Background = Brushes.Red,
                CornerRadius = new CornerRadius(8),
                Child = new TextBlock
                {
                    Text = "!",
                    Foreground = Brushes.White,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };

            SetBinding(VisibilityProperty, new Binding(nameof(TransactionCommandViewModel.IsErrorVisible)) { Converter = new BooleanToVisibilityConverter() });
            SetBinding(ToolTipProperty, new Binding(nameof(TransactionCommandViewModel.ErrorMessage)));
            MouseLeftButtonUp += (sender, args) => (DataContext as TransactionCommandViewModel)?.ClearErrorMessage();
        }
    }
}
