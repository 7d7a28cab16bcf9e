/*
 * Defines a contract exposing one read-only WPF UIElement property for implementers.
 */
using System.Windows;
using System.Windows.Controls;

namespace DortaTor.Csa.UI.Management.Interfaces
{
    public interface INavigateToViewProvider
    {

        UIElement NavigationButton
        {
            get;
        }
    }
}
