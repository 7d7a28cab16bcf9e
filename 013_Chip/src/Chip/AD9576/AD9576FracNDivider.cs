using RENDABEX.Evaluation;

namespace Chip.AD9576
{
    /// <summary>
    /// AD9576 implementation of <see cref="FracNDivider"/>
    /// </summary>
    internal class AD9576FracNDivider : FracNDivider
    {
        /// <summary>
        /// The value of IntegerMode
        /// </summary>
        public int IntegerMode { get; set; }

        /// <summary>
        /// The value that the Divider divides by. 
        /// </summary>
        public override fraction Divide 
        {
            get
            {
                // If IntegerMode is set or FRAC is zero, then the divider will treat the FRAC value as if it is zero.
                if((FRAC == 0) || (IntegerMode != 0))
                {
                    return new fraction(N, 1);
                }
                else
                {
                    // Only reached when FRAC is non-zero and integer mode is off.
                    return base.Divide;
                }
            }
        }
    }
}
