using System;
using DortaTor.Vector.Common;

namespace DortaTor.Vector.AdvancedVectorGenerator
{
    /// <summary>
    /// The I and Q vectors that a generator screen hands to the DataFileLoader: both come from one
    /// generation, which runs when a vector is first read after the screen's settings change.
    /// </summary>
    internal class GeneratedVectors
    {
        private readonly Func<ComplexData> generate;
        private ComplexData? generated;

        public GeneratedVectors(string name, Func<ComplexData> generate, Func<double> sampleRate, Func<int> resolution)
        {
            this.generate = generate;
            I = new DataGenerated { DisplayName = name, SubIndex = "I" };
            Q = new DataGenerated { DisplayName = name, SubIndex = "Q" };
            I.DataNeeded += () => Generated.I;
            Q.DataNeeded += () => Generated.Q;
            foreach (DataGenerated v in new[] { I, Q })
            {
                v.CountUpdateRequested += s => ((DataGenerated)s).SetCount(Generated.I.Length);
                v.SampleRate = sampleRate();
                v.Resolution = resolution();
            }
            Refresh = () =>
            {
                generated = null;
                I.SampleRate = Q.SampleRate = sampleRate();
                I.Resolution = Q.Resolution = resolution();
            };
        }

        public DataGenerated I { get; }

        public DataGenerated Q { get; }

        /// <summary>
        /// Drops the last generation, so the next read generates again with the current settings.
        /// </summary>
        public Action Refresh { get; }

        private ComplexData Generated => (generated ?? (generated = generate())).Value;

        public int DisplayIndex
        {
            get { return I.DisplayIndex; }
            set { I.DisplayIndex = Q.DisplayIndex = value; }
        }

        public IDataVector[] Vectors(bool complex)
        {
            I.SubIndex = complex ? "I" : string.Empty;
            return complex ? new IDataVector[] { I, Q } : new IDataVector[] { I };
        }
    }
}
