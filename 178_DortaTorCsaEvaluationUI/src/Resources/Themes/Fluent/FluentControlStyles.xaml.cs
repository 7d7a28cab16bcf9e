using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Resources.Themes.Fluent
{
    /// <summary>
    /// Interaction logic for FluentControlStyles.xaml
    /// </summary>
    public partial class FluentControlStyles : ResourceDictionary
    {
    }
}
