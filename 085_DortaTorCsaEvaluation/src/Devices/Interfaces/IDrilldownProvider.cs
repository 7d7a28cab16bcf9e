namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// Describes a block that has a Drilldown element, which
    /// is a drilldown feature for more complex operation of 
    /// devices
    /// </summary>
    public interface IDrilldownProvider
    {
        /// <summary>
        /// Drilldown is meaningful only when HasDrilldown is true.
        /// </summary>
        DrilldownSpecification Drilldown { get; }
        bool HasDrilldown { get; }
    }
}
