using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines the general behaviour for a bit-slice, the atomic level of memory mapping.
    /// </summary>
    public interface IBitSlice : IBitElement
    {
        /// <summary>
        /// Gets the slice source binding.
        /// </summary>
        IBitBinding<IBitSource> SourceBinding { get; }

        /// <summary>
        /// Gets the slice target binding.
        /// </summary>
        IBitBinding<IBitTarget> TargetBinding { get; }

        /// <summary>
        /// Gets the access mode which dictates the action to take place during
        /// data processing (transfer).  
        /// </summary>
        BitAccessMode AccessMode { get; }

        /// <summary>
        /// Gets any known side effects associated with this slice.  Pertains to
        /// data processing when a Read or Write occurs.  Process/Factory code
        /// should make sure the AccessMode and SideEffect combination is valid.
        /// </summary>
        /// <example>
        /// A ClearOnRead (SideEffect) should really only pair up with a ReadOnly (AccessMode)...but
        /// theoritically a ClearOnRead could pair with ReadWrite.  It would be more sensible to
        /// use a ConfigBit in this case and make it ReadOnly and ClearOnRead.
        /// </example>
        BitSideEffect SideEffects { get; }

        /// <summary>
        /// Apply new source data from file or GUI.
        /// </summary>
        /// <param name="sourceData">New data to apply.</param>
        bool ApplyNewSourceData(BigInteger sourceData);

        /// <summary>
        /// Inserts data into existing target bits.  The resulting full bits data is cached.
        /// </summary>
        /// <param name="level">The level to operate at.</param>
        /// <param name="sourceData">The data to insert at the appropriate location.</param>
        BigInteger InsertSliceData(DeviceDataLevel level, BigInteger sourceData);

        /// <summary>
        /// Data change has happend in the low-level Target, and the operation that
        /// caused this can FIRST be interpretered behaviour the data.
        /// </summary>
        bool ProcessBitSideEffects(BigInteger pendingTargetData, BitOperation operation,
            out BigInteger expectedTargetData);

        /// <summary>
        /// Notify the slice that the low-level Target data has been modified.  Allows the
        /// slice to process any side effects and update its internal display value if necessary.
        /// </summary>
        /// <param name="e">Change information.</param>
        void NotifySliceDataChanged(DeviceDataChangedEventArgs e);
    }
}
