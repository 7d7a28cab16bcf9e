namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// Limits how wide a hex value may be.
    /// </summary>
    public interface IHexParameter
    {
        /// <summary>
        /// Returns the maximum number of bits accepted by the hex value.
        /// </summary>
        int HexParameterBitsWidth { get; }
    }
}
