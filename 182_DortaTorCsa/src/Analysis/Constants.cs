namespace DortaTor.Csa.Analysis
{
    /// <summary>
    /// Shared constants for the analysis calculations.
    /// </summary>
    public static class Constants
    {
        public const double Mega = 1.0E6;

        /// <summary>
        /// Gets the mathematical constant pi.
        /// </summary>
        public static double PI
        {
            get
            {
                // This is a property read at run time, not a compile-time const. It returns
                // System.Math.PI unchanged.
                return System.Math.PI;
            }
        }
    }
}
