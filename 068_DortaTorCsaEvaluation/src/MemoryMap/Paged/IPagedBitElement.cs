using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Defines general bits behaviour.
    /// </summary>
    public interface IPagedBitElement : IBitElement
    {
        /// <summary>
        /// Gets the page group
        /// </summary>
        PageGroup PageGroup { get; }

        /// <summary>
        /// Gets the state of the data for the given page index.
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <returns>Returns the state corresponding to the page index.</returns>
        BitElementState GetState(int pageIndex);

        /// <summary>
        /// Get the register data for a given level and page index.
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="level">The level to read from.</param>
        /// <returns>Returns a large integer that contains the data.</returns>
        BigInteger GetData(int pageIndex, DeviceDataLevel level);

        /// <summary>
        /// Sets the register data for a given page index.
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="data">The data.</param>
        void SetData(int pageIndex, BigInteger data);
    }
}
