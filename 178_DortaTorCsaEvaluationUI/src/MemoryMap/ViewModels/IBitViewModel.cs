using System.Numerics;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    /// Offset and Width place a field inside a register DataWidth bits wide; offset 4 with width 3
    /// covers bits 4 to 6, mask 0x70. Data holds the whole register value.
    /// </summary>
    public interface IBitViewModel
    {
        /// <summary>
        /// Bit name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Bit offset.
        /// </summary>
        int Offset { get; }

        /// <summary>
        /// Bit width.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Register's DataWidth
        /// </summary>
        int DataWidth { get; }

        /// <summary>
        /// Indicates if the parameter is a paged.
        /// </summary>
        bool IsPaged { get; }

        /// <summary>
        /// The paged parameter's page group
        /// </summary>
        string PageGroupName { get; }

        /// <summary>
        /// The bit width mask out.
        /// </summary>
        BigInteger ReadOnlyBitMask { get; }

        /// <summary>
        /// The paged value mask out.
        /// </summary>
        BigInteger PagedBitMask { get; }

        /// <summary>
        /// The value of the register.
        /// </summary>
        BigInteger Data { get; set; }

        /// <summary>
        /// Ability to toggle a bit in the bit control.
        /// </summary>
        /// <param name="bitOffset">The position of the bit to toggle.</param>
        void ToggleBit(int bitOffset);
    }
}
