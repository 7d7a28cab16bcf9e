using System;
using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.Data
{
    /// <summary>
    /// A simple struct containing I and Q data for a single sample.
    /// </summary>
    public struct ComplexDataPoint
    {
        /// <summary>
        /// Field to hold the I data
        /// </summary>
        public double I;

        /// <summary>
        /// Field to hold the Q data
        /// </summary>
        public double Q;

        /// <summary>
        /// Constructor from two doubles
        /// </summary>
        /// <param name="inPhase">I data</param>
        /// <param name="quadrature">Q data</param>
        public ComplexDataPoint(double inPhase, double quadrature)
        {
            this.I = inPhase;
            this.Q = quadrature;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is ComplexDataPoint)
            {
                var other = (ComplexDataPoint)obj;
                // Exact double comparison, so NaN components never compare equal and 0.0 equals
                // -0.0.
                return other.I == this.I && other.Q == this.Q;
            }
            else
            {
                // Any other type falls back to the base comparison, which returns false for
                // non-matching types.
                return base.Equals(obj);
            }
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return this.I.CombineHash(this.Q);
        }
    }
}
