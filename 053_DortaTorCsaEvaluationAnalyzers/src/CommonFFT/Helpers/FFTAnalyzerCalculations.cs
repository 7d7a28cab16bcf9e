/*
 * Extension helper that turns a largest amplitude into a dynamic-range value.
 */
using System;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT.Helpers
{
    public static class FFTAnalyzerCalculations
    {
        /// <summary>
        /// Calculate the dB value
        /// </summary>
        public static Double CalculateDynamicRange(this Double largestAmplitude)
        {
            // The reciprocal is taken before DBSq, so a zero amplitude makes the reciprocal
            // infinite.
            return (1 / largestAmplitude).DBSq();
        }
    
    }
}
