/*
 * Checks a per-DAC sample array against JESD204 parameters, one rule per subclass. Each IsValid
 * read sets Message as a side effect, either to the failure reason or to "OK", so Message is only
 * meaningful after IsValid has been read.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public abstract class ValidatonItem<T>
    {
        protected Jesd204Params jesd204Params;
        /// <summary>
        /// Jagged array indexed first by DAC, then by sample within that DAC.
        /// </summary>
        protected T[][] vector;
        public abstract bool IsValid  { get; }

        protected ValidatonItem(Jesd204Params jesd204Params, T[][] vector) 
        {
            this.jesd204Params = jesd204Params;
            this.vector = vector;
        }
        
        public string Name { get; protected set; }
        public string Message { get;  protected set; }
    }

    public class ValidationItem_VectorDimensions<T> : ValidatonItem<T>
    {
        public ValidationItem_VectorDimensions(Jesd204Params jesd204Params, T[][] vector)
            : base(jesd204Params, vector)
        {
            this.Name = "Checks for valid vector dimensions.";
        }
        
        public override bool IsValid
        {
            get
            {
                // On a jagged array GetLength(0) equals vector.Length, which is the number of DAC
                // rows.
                int numDacs = this.vector.GetLength(0);
                int dacVectorLength = 0;
                // The row count must equal M exactly. An empty vector passes this test only when M
                // is 0, and then the loop below does not run and the result is "OK".
                if (numDacs != this.jesd204Params.M)
                {
                    this.Message = "JESD204 M parameter must equal the number of DACs in input vector.";
                    return false;
                }

                // Row 0 sets the reference length, and every later row must match it. For example,
                // row lengths 64, 64, 32 fail at i = 2.
                for (int i = 0; i < numDacs; i++)
                {
                    if (i == 0)
                    {
                        dacVectorLength = this.vector[i].Length;
                    }
                    else
                    {
                        if (dacVectorLength != this.vector[i].Length)
                        {
                            this.Message = "The vector length of all DAC must be the same.";
                            return false;
                        }
                    }
                }
                
                this.Message = "OK";
                return true;
            }
        }
    }

    public class ValidationItem_Multiple<T> : ValidatonItem<T>
    {
        public ValidationItem_Multiple(Jesd204Params jesd204Params, int minSamplesPerDac, T[][] vector)
            : base(jesd204Params, vector)
        {
            this.Name = "Valid sample size multiple";

            this.minSamplesPerDac = minSamplesPerDac;
        }

        public int minSamplesPerDac { get; set; }

        public override bool IsValid
        {
            get
            {
                int numDacs = this.vector.GetLength(0);
                // Row 0 is read before the M check, so at least one row is required. Only row 0's
                // length is tested here, and equal row lengths are left to the dimensions check.
                int dacVectorLength = this.vector[0].Length;
                if (numDacs != this.jesd204Params.M)
                {
                    this.Message = "JESD204 M parameter must equal the number of DACs in input vector";
                    return false;
                }

                int samplesIncrement;
                int minSamples;

                // Gets, from the parameters and the per-DAC floor, the step that sample counts
                // must be a multiple of and the smallest count allowed.
                Jesd204DataValidatorTx.GetRequiredSampleMultiple(
                    jesd204Params, this.minSamplesPerDac, out samplesIncrement, out minSamples);
                // The multiple test runs before the minimum test. With an increment of 8, a length
                // of 100 fails here because 100 % 8 = 4.
                if (((dacVectorLength % samplesIncrement) != 0))
                {
                    this.Message = "Number of samples/dac is not a valid multiple for given JESD204 parameters.\n"
                            + "Number of samples should be a multiple of " + samplesIncrement + " and minimum of " + minSamples + ".";
                    return false;
                }
                
                // Catches lengths that are valid multiples but too short. With an increment of 8
                // and a minimum of 64, a length of 32 passes the modulo test and fails here.
                if (dacVectorLength < minSamples)
                {
                    this.Message = "Minimum number of samples/dac in vector is " + minSamples
                        + " and must be multiple of " + samplesIncrement + ".";
                    return false;
                }

                this.Message = "OK";
                return true;
            }
        }
    }
}
