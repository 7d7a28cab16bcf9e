/*
 * A Telerik grid view column subclass that adds no members or behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    public class DeleteRowColumn : Telerik.Windows.Controls.GridViewColumn
    {
    }
}
