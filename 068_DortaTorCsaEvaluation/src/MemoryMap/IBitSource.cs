using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Bits (slices or aggregations of slices) that are responsible for
    /// representing source data from file or display representation
    /// in the GUI.
    /// </summary>
    public interface IBitSource : IBitAggregate
    {
        /// <summary>
        /// Gets the access mode that governs how source data is transferred.
        /// </summary>
        BitAccessMode AccessMode { get; }

        /// <summary>
        /// Gets the side-effect flags that apply when the source's data is read or written.
        /// </summary>
        BitSideEffect SideEffects { get; }

        /// <summary>
        /// Notify event so that source has chance to process any side effects and internal updates
        /// based on new Target data.
        /// </summary>
        /// <param name="e">Change information.</param>
        void NotifySliceDataChanged(DeviceDataChangedEventArgs e);
    }
}
