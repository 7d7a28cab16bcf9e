/*
 * Evaluates a frequency expression in which spur labels are variables bound to their frequencies
 * in MHz, and returns the result in Hz. Formatting errors are logged and rethrown with added
 * context.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT
{
    using System;

    using DortaTor.Analysis.Fft;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Numerics.Evaluator;
    using DortaTor.Csa.Validation;
    

    internal static class SpurVariableEvaluator
    {
        public static double EvaluateFrequency(IEnumerable<ISpur> resultSpurs, string input)
        {
            try
            {
                input.AssertNotNullOrEmpty(nameof(input));
                resultSpurs.AssertNotNull(nameof(resultSpurs));

                var evaluator = new ExpressionEvaluator();
                // For example, a spur labelled "F1" at 100e6 Hz sets F1 = 100, so the input "2*F1"
                // evaluates to 200 and is returned as 200e6 Hz.
                resultSpurs.ForEach(s => evaluator.SetVariable(s.Label, s.Frequency / 1e6));

                return (double)evaluator.Evaluate(input).Value * 1e6;
            }
            catch (FormatException e)
            {
                TraceLogger.WriteLine($"FFT Spur Validation Error - Could not evaluate Frequency expression - Ensure Frequency is entered in MHz\n{e}");
                throw new FormatException("FFT Spur Validation Error - Could not evaluate Frequency expression - " + e.Message, e);
            }
        }
    }
}
