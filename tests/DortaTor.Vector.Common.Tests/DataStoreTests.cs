/*
 * Checks DataStoreAdaptor, which copies a provider's complex vector pairs into a DataStore as a
 * set named VectorGenerator, with one RawSamples series per display number. When the provider
 * raises VectorsChanged, the adaptor replaces the active set, and the old set is not kept in the
 * store's history. After the adaptor is disposed, the history is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Vector.Common.SampleDataSupport;
using Xunit;

namespace DortaTor.Vector.Common.Tests
{
    public class DataStoreTests
    {
        /// <summary>Hands on the pairs it is given and reports a change, as the file loader does.</summary>
        private class Provider : IDataVectorProvider
        {
            public event EventHandler VectorsChanged;

            public ComplexDataVectorPair[] Pairs { get; set; }

            /// <summary>
            /// Vectors yields only the in-phase half of each pair, so the quadrature samples
            /// checked below can only come through ComplexVectors.
            /// </summary>
            public IEnumerable<IDataVector> Vectors => this.Pairs.Select(p => p.InPhase);

            public IEnumerable<ComplexDataVectorPair> ComplexVectors => this.Pairs;

            public void Change(params ComplexDataVectorPair[] pairs)
            {
                this.Pairs = pairs;
                // Pairs is set before the event is raised, so a handler that reads the vectors
                // sees the new pairs.
                this.VectorsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static DataGenerated Vector(string subIndex, int displayIndex, params double[] data)
        {
            var vector = new DataGenerated { SubIndex = subIndex, DisplayIndex = displayIndex, Resolution = 12 };
            vector.DataNeeded += () => data;
            // SetCount gives the vector its sample count up front, 2 or 3 here, matching the
            // length of the array the handler returns.
            vector.SetCount(data.Length);
            return vector;
        }

        [Fact]
        public void TheGeneratedVectorsGoIntoTheDataStoreAsRawSamplesAndFollowTheGenerator()
        {
            var store = new DataStore();
            var generator = new Provider { Pairs = new[] { new ComplexDataVectorPair(Vector("I", 1, 100, 200), Vector("Q", 1, -100, -200)) } };

            var adaptor = new DataStoreAdaptor(store, generator);

            var set = store.ActiveData;
            Assert.Equal("VectorGenerator", set.Name);
            // Series are keyed by "VectorGenerator." plus the display number, so the pair with
            // display number 1 lands in "VectorGenerator.1".
            var samples = set.GetSeries<IComplexSampleData>("VectorGenerator.1", "RawSamples");
            Assert.True(samples.IsComplex);
            Assert.Equal(new double[] { 100, 200 }, samples.ISamples.YData.ToArray());
            Assert.Equal(new double[] { -100, -200 }, samples.QSamples.YData.ToArray());

            // An empty sub-index makes a real pair, so the new set holds a non-complex series of 3
            // samples under display number 2.
            generator.Change(new ComplexDataVectorPair(Vector(string.Empty, 2, 5, 6, 7)));

            Assert.NotSame(set, store.ActiveData);
            Assert.DoesNotContain(set, store.History);
            var real = store.ActiveData.GetSeries<ISampleData>("VectorGenerator.2", "RawSamples");
            Assert.False(real.IsComplex);
            Assert.Equal(3, real.SampleCount);

            adaptor.Dispose();
            Assert.Empty(store.History);
        }
    }
}
