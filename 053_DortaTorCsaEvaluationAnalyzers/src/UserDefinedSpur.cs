using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// The user defined spurs.
    /// </summary>
    internal class UserDefinedSpur
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserDefinedSpur"/> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="freq">
        /// The freq.
        /// </param>
        /// <param name="singleSideBand">
        /// The single side band.
        /// </param>
        /// <param name="unit">
        /// The unit.
        /// </param>
        /// <param name="isExcludedFromNoise">
        /// The is excluded from noise.
        /// </param>
        /// <param name="isEnabled">
        /// The is enabled.
        /// </param>
        public UserDefinedSpur(string name, string freq, double singleSideBand, 
            SsbUnit unit, bool isExcludedFromNoise, bool isEnabled)
        {
            // Freq is kept as the raw text because it may be an expression over spur names such as
            // "2F1", not just a number.
            this.Name = name;
            this.Freq = freq;
            // Whether this is a count of bins or a width in MHz depends on Unit; with Bins it is
            // expected to be a whole number.
            this.SingleSideBand = singleSideBand;
            this.Unit = unit;
            this.IsExcludedFromNoise = isExcludedFromNoise;
            this.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Gets the single side band.
        /// </summary>
        public double SingleSideBand { get; }

        /// <summary>
        /// Gets a value indicating whether is enabled.
        /// </summary>
        public bool IsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether is excluded from noise.
        /// </summary>
        public bool IsExcludedFromNoise { get; }

        /// <summary>
        /// Gets the freq.
        /// </summary>
        public string Freq { get; }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        public SsbUnit Unit { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }
    }
}
