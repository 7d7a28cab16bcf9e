namespace DortaTor.Csa.UI
{
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// The main window of the program: it hosts the docking area and the hardware monitor.
    /// </summary>
    public interface IShell
    {
        IDockingAdapter DockingAdapter { get; }

        IToolView HardwareMonitor { get; }
    }
}
