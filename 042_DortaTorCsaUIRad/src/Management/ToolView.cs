namespace DortaTor.Csa.UI.Rad.Management;

using DortaTor.Csa.UI.Management;

/// <summary>
/// Tool <see cref="IToolView"/> Implementation
/// </summary>
public class ToolView : IToolView, ITabView, IDataContextAwareView
{

    /// <summary>
    /// Gets Or Sets Tool Header
    /// </summary>
    public string Header { get; set; }

    /// <summary>
    /// Gets or sets tab view id
    /// </summary>
    public string ViewId { get; set; }

    /// <summary>
    /// Gets or Sets DataContext
    /// </summary>
    public object DataContext { get; set; }

    /// <summary>
    /// Open tool
    /// </summary>
    public void Open()
    {
    }

    /// <summary>
    /// Close tool
    /// </summary>
    public void Close()
    {
    }
}
