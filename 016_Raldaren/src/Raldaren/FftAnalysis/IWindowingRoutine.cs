namespace Raldaren.FftAnalysis
{
    public interface IWindowingRoutine
    {
        /// <summary>
        /// If complex is true, sampleData[0 ... 1 ... 2 ... 3] each pair represents a complex sample.
        /// </summary>
        /// <param name="sampleData"></param>
        /// <param name="isComplex"></param>
        void ApplyWindow(double[] sampleData, bool isComplex);
    }
}
