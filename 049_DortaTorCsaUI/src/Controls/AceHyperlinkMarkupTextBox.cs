namespace DortaTor.Csa.UI.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Read-only text of instructions shown above a settings collection.
    /// </summary>
    public class AceHyperlinkMarkupTextBox : TextBlock
    {
    }
}
