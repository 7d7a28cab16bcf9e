/*
 * Checks how VectorGeneratorControl pairs its vectors into ComplexVectors by default, and how
 * DataGenerated cuts its data into chunks.
 */
using System.Linq;
using Xunit;

namespace DortaTor.Vector.Common.Tests
{
    public class VectorProviderTests
    {
        /// <summary>A generator control holding the vectors it is given, as a generator plug-in does.</summary>
        private class Generator : VectorGeneratorControl
        {
            private readonly IDataVector[] vectors;
            public Generator(params IDataVector[] vectors) { this.vectors = vectors; }
            public override IDataVector[] Vectors => vectors;
        }

        private static DataGenerated Vector(string subIndex, params double[] data)
        {
            var vector = new DataGenerated { SubIndex = subIndex };
            vector.DataNeeded += () => data;
            return vector;
        }

        [Fact]
        public void ComplexVectorsPairInPhaseWithQuadratureAndLeaveTheRestReal()
        {
            var i1 = Vector("I", 1, 2);
            var q1 = Vector("Q", 3, 4);
            // No Q vector follows this i vector, and its pair comes out real with an empty
            // quadrature.
            var i2 = Vector("i", 5);
            var real = Vector("", 6);
            IDataVectorProvider provider = new Generator(i1, q1, i2, real);

            var pairs = provider.ComplexVectors.ToList();

            Assert.Equal(3, pairs.Count);
            Assert.True(pairs[0].IsComplex);
            Assert.Same(i1, pairs[0].InPhase);
            Assert.Same(q1, pairs[0].Quadrature);
            Assert.False(pairs[1].IsComplex);
            Assert.Same(i2, pairs[1].InPhase);
            Assert.Empty(pairs[1].Quadrature.Data);
            Assert.Same(real, pairs[2].InPhase);
        }

        [Fact]
        public void GeneratedVectorChunksTheGeneratedData()
        {
            var vector = Vector("", 1, 2, 3, 4, 5);

            // The chunk that starts at the fourth sample holds 4 and 5. Its third place lies past
            // the data and is filled with 0.
            Assert.Equal(new double[] { 4, 5, 0 }, vector.DataChunk(3, 3));
        }
    }
}
