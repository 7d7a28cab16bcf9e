namespace DortaTor.Csa.UI.Interfaces
{
    using DortaTor.Csa.Enumerations;

    /// <summary>
    /// Creates the busy indicators that wrap busy elements.
    /// </summary>
    public interface IBusyIndicatorFactory
    {
        IBusyIndicator CreateBusyIndicator(BusyIndicatorType busyIndicatorType);
    }
}
