/*
 * Builds a constant-valued real vector. It looks up "DC Value" and "Number of samples" in
 * Parameters by name and repeats the value that many times. The zoom hints cover the whole record
 * horizontally and a window of ±1 around the value vertically.
 */
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.VectorGenerator;
using DortaTor.Csa;
using System.Linq;

namespace Vector.Common
{
    /// <summary>
    /// A sample program that generates a DC vector.
    /// </summary>
    public sealed class DcVector : VectorBuilderBase<ISampleData>
    {
        /// <summary>
        /// Override DoBuildVector to manually create a vector using custom code.
        /// </summary>
        /// <returns>A digitized DC vector.</returns>
        protected override ISampleData DoBuildVector()
        {
            // First throws InvalidOperationException if no parameter has the given name. The casts
            // assume Data holds a double and an int respectively.
            double fullScaleVoltage = (double)this.Parameters.First(p => p.Name == "DC Value").Data;
            int numberOfSamples = (int)this.Parameters.First(p => p.Name == "Number of samples").Data;

            DataMetaInformation dataInfo = new DataMetaInformation()
            {
                IsComplex = false,
                Resolution = 32,
                Format = BinaryNumberFormat.FloatingPoint,
                BytesPerSample = 4,
                SourceId = 0,
                SourcePathType = SourcePathType.Context,
                SourcePath = this.GetPath(),
                SampleCount = numberOfSamples,
                DisplayScale = 1.0,
                DisplayOffset = 0
            };
            dataInfo["DefaultXZoomStart"] = 0.0;
            // The x zoom spans the whole record in sample units; for example, 1000 samples gives 0
            // to 1000.
            dataInfo["DefaultXZoomEnd"] = (numberOfSamples);
            dataInfo["DefaultYZoomStart"] = (fullScaleVoltage - 1.0);
            dataInfo["DefaultYZoomEnd"] = (fullScaleVoltage + 1.0);

            // Enumerable.Repeat throws ArgumentOutOfRangeException when the sample count is
            // negative.
            return new SampleData(dataInfo, Enumerable.Repeat(fullScaleVoltage, numberOfSamples), numberOfSamples, -1m);
        }
    }
}
