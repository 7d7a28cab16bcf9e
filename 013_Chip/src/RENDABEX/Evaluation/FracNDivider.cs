namespace RENDABEX.Evaluation
{
    /// <summary>
    /// Represents a divider circuit dividing by the term N + FRAC/MOD
    /// </summary>
    public class FracNDivider
    {

        /// <summary>
        /// Returns a new <see cref="FracNDivider"/> with N = 1, FRAC = 0, MOD = 1
        /// </summary>
        public FracNDivider()
        {
            // FRAC is left at its default of zero, so Divide evaluates to exactly 1/1.
            N = 1;
            MOD = 1;
        }

        /// <summary>
        /// Returns a new <see cref="FracNDivider"/> with the given values of N, FRAC and MOD.
        /// </summary>
        public FracNDivider(ulong n, ulong frac, ulong mod)
        {
            // MOD is not checked here; a MOD of zero makes the FRAC/MOD term 0/0, which the
            // fraction class accepts without error.
            N = n;
            FRAC = frac;
            MOD = mod;
        }

        /// <summary>
        /// The value of N
        /// </summary>
        public virtual ulong N { get; set; }

        /// <summary>
        /// The value of FRAC
        /// </summary>
        public virtual ulong FRAC { get; set; }

        /// <summary>
        /// The value of MOD
        /// </summary>
        public virtual ulong MOD { get; set; }

        /// <summary>
        /// The value that the divider divides by. This is evaluated as N + FRAC/MOD.
        /// </summary>
        public virtual fraction Divide
        {
            get
            {
                // N is built over a denominator of 1 so that the fraction addition yields an exact
                // result. For example, N = 30, FRAC = 1, MOD = 4 gives 121/4.
                fraction n = new fraction(N,1);
                fraction frac = new fraction(FRAC,MOD);
                return n + frac;
            }
        }
        
    }
}
