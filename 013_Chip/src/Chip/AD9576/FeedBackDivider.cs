namespace Chip.AD9576
{
    /// <summary>
    /// AD9576 implementation of <see cref="FracNDivider"/>
    /// This implementation allows for the different loop modes.
    /// </summary>
    internal class FeedBackDivider : AD9576FracNDivider
    {
        /// <summary>
        /// The value of QZD
        /// </summary>
        public byte Qzd { get; set; }

        /// <summary>
        /// The value of N1a
        /// </summary>
        public int N1a { get; set; }

        /// <summary>
        /// The value of M0
        /// </summary>
        public int M0 { get; set; }

        /// <summary>
        /// The type of divider mode for this divider.
        /// </summary>
        public dividerMode LoopMode { get; set; }


        /// <summary>
        /// The divider mode loops supported by this divider.
        /// </summary>
        public enum dividerMode
        {
            /// <summary>
            /// Indicates Loop 1 (Frac N) is in use.
            /// </summary>
            Loop1_FractionalN,

            /// <summary>
            /// Indicates Loop 2 (Integer N) is in use.
            /// </summary>
            Loop2_IntegerN,

            /// <summary>
            /// Indicates Loop 3 (Zero Delay) is in use.
            /// </summary>
            Loop3_Zero_Delay
        }


        /// <summary>
        /// The value that the divider divides by.
        /// This takes into account which loop mode is currently in use.
        /// </summary>
        public RENDABEX.Evaluation.fraction DivideValue
        {
            get
            {
                // Loop 1 uses plain N + FRAC/MOD. For example, with a Divide of 30 and N1a = 4,
                // loop 2 gives 120.
                switch (LoopMode)
                {
                    case dividerMode.Loop2_IntegerN:
                        // Divide is already integer-only when IntegerMode is set or FRAC is zero,
                        // and N1a scales it further.
                        return (Divide * new RENDABEX.Evaluation.fraction(N1a,1));
                    case dividerMode.Loop3_Zero_Delay:
                        // Loop 3 ignores N, FRAC and MOD completely. For example, M0 = 5 and Qzd =
                        // 8 give 40/1.
                        return (new RENDABEX.Evaluation.fraction(M0,1) * new RENDABEX.Evaluation.fraction(Qzd,1));
                    default:
                        return Divide;
                }
            }
        }
        
    }
}
