using System.Windows;

namespace MacroToHexConverter
{
    public partial class App : Application
    {
    }
}
