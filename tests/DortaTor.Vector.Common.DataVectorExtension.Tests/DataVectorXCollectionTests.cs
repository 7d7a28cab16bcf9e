/*
 * Checks that DataVectorXCollection joins vectors with the same display number into one complex
 * entry in complex mode, and lists them one by one after a switch to real mode. It also checks
 * that DataVectorCondenser.Expand turns the joined entries back into the original vector list.
 */
using System.Linq;
using Xunit;

namespace DortaTor.Vector.Common.DataVectorExtension.Tests
{
    /// <summary>
    /// The eval board's vector list: I and Q vectors that share a display number become one complex
    /// entry, and the real mode lists every vector on its own.
    /// </summary>
    public class DataVectorXCollectionTests
    {
        private static DataGenerated Vector(int index, string subIndex, string name, params double[] data)
        {
            var vector = new DataGenerated { DisplayIndex = index, SubIndex = subIndex, DisplayName = name };
            // The vector stores no samples of its own. Its Data comes from this handler, so each
            // test vector yields the values it was built with.
            vector.DataNeeded += () => data;
            return vector;
        }

        [Fact]
        public void VectorsSharingADisplayNumberBecomeOneComplexEntry()
        {
            var i = Vector(1, "I", "Tone (In-Phase)", 1, 2);
            var q = Vector(1, "Q", "Tone (Quadrature)", 3, 4);
            var ramp = Vector(2, "", "Ramp", 5, 6);
            var collection = new DataVectorXCollection();

            collection.SetDataVectors(new IDataVector[] { i, q, ramp }, true);
            var complex = collection.DataVectorXs.ToArray();
            Assert.Equal(new[] { "1: Tone (C)", "2: Ramp" }, complex.Select(x => x.ToString()));
            Assert.True(complex[0].IsComplex);
            Assert.Equal(new IDataVector[] { i, q }, complex[0].DataVectors);
            Assert.Equal(new double[] { 1, 2 }, complex[0].Data);
            Assert.Equal(new IDataVector[] { i, q, ramp }, new DataVectorCondenser().Expand(complex));

            collection.SetComplexMode(false);
            Assert.Equal(new[] { "1: Tone (I)", "1: Tone (Q)", "2: Ramp" }, collection.DataVectorXs.Select(x => x.ToString()));
            Assert.All(collection.DataVectorXs, x => Assert.False(x.IsComplex));
        }
    }
}
