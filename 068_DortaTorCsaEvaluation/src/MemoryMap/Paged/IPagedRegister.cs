using System.Collections.Generic;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Defines a paged register.
    /// </summary>
    public interface IPagedRegister : IRegister
    {
        /// <summary>
        /// Gets the page group
        /// </summary>
        PageGroup PageGroup { get; }

        /// <summary>
        /// Gets the page mask
        /// </summary>
        BigInteger PagedSectionMask { get; }

        /// <summary>
        /// Gets the state of the data for the given page index.
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <returns>Returns the state corresponding to the page index.</returns>
        BitElementState GetState(int pageIndex);

        /// <summary>
        /// Gets the register data for a given page index and level.
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="level">The level to read from.</param>
        /// <returns>Returns a large integer that contains the data.</returns>
        BigInteger GetData(int pageIndex, DeviceDataLevel level);

        /// <summary>
        /// Sets the register data for a given page index
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="data">The data.</param>
        /// <returns>Returns a boolean.</returns>
        bool SetData(int pageIndex, BigInteger data);

        /// <summary>
        /// Set slice data dependent on the paged group.
        /// </summary>
        /// <param name="pageIndex">The page index to set the data for.</param>
        /// <param name="highPosition">The high position bit.</param>
        /// <param name="lowPosition">The low position bit.</param>
        /// <param name="sliceData">The slice data.</param>
        /// <returns>Returns a boolean.</returns>
        bool SetSliceDataBits(int pageIndex, int highPosition, int lowPosition, BigInteger sliceData);

        /// <summary>
        /// Assert active page index based on the active page for the given group.
        /// </summary>
        /// <param name="pageGroup">The page group to assert our register address mask on.</param>
        void AssertActivePageIndex(PageGroup pageGroup);

        /// <summary>
        /// Copy's the data at the <paramref name="sourceIndex"/> page to all other indices in <paramref name="destinationIndexCollection"/>.
        /// </summary>
        /// <param name="pageGroup">The page group where the indices are located.</param>
        /// <param name="sourceIndex">The page index of the data to copy from.</param>
        /// <param name="destinationIndexCollection">The page indices to copy the data to.</param>
        void CopyPageData(PageGroup pageGroup, int sourceIndex, IEnumerable<int> destinationIndexCollection);

        /// <summary>
        /// Adds a slice to the register. This accepts any IBitSlice, unlike
        /// IPagedBitField.AddSlice, which accepts only paged slices.
        /// </summary>
        void AddSlice(IBitSlice slice);
        /// <summary>
        /// Gets the most recent bit operation for the given page. It is tracked per page, like the
        /// register's state and data.
        /// </summary>
        BitOperation GetLastOperation(int pageIndex);
    }
}
