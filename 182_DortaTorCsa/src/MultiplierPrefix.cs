namespace DortaTor.Csa
{
    /// <summary>
    /// Specifies the value of a single number unit.
    /// </summary>
    public enum MultiplierPrefix
    {
        /// <summary>
        /// Each value is the power-of-ten exponent, so k = 3 means 10^3.
        /// </summary>
        None = 0,
        k = 3,
        M = 6,
        G = 9,
        T = 12,
        P = 15
    }
}
