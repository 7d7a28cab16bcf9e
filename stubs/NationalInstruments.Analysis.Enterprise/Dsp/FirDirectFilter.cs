// Stand-in for NationalInstruments.Analysis.Dsp.Filters.FirDirectFilter (Measurement Studio
// analysis): a direct-form FIR filter, y[n] = sum over k of h[k] * x[n-k]. The filter keeps its
// last inputs, so successive FilterData calls continue one stream; the output is as long as the input.
using System;

namespace NationalInstruments.Analysis.Dsp.Filters
{
    public class FirDirectFilter
    {
        private readonly double[] coefficients;
        private readonly double[] history;

        public FirDirectFilter(double[] coefficients)
        {
            if (coefficients == null) throw new ArgumentNullException("coefficients");
            if (coefficients.Length == 0) throw new ArgumentException("A FIR filter needs at least one coefficient.", "coefficients");
            this.coefficients = (double[])coefficients.Clone();
            history = new double[coefficients.Length - 1];
        }

        public double[] FilterData(double[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            int taps = coefficients.Length;
            double[] output = new double[data.Length];
            for (int n = 0; n < data.Length; n++)
            {
                double sum = 0.0;
                for (int k = 0; k < taps; k++)
                {
                    int index = n - k;
                    // Samples before this call come from the previous call's tail.
                    double x = index >= 0 ? data[index] : history[history.Length + index];
                    sum += coefficients[k] * x;
                }
                output[n] = sum;
            }
            // Keep the last taps-1 inputs (older ones first) for the next call.
            int keep = history.Length;
            double[] tail = new double[keep];
            for (int i = 0; i < keep; i++)
            {
                int index = data.Length - keep + i;
                tail[i] = index >= 0 ? data[index] : history[history.Length + index];
            }
            Array.Copy(tail, history, keep);
            return output;
        }
    }
}
