namespace DortaTor.Csa.UI.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// The data grid of the program's views.
    /// </summary>
    public class ExtendedDataGrid : DataGrid
    {
    }
}
