using DortaTor.Vector.Common;
using Xunit;

namespace DortaTor.IXNEBEX.Interfaces.Tests
{
    public class VectorSelectionBoxTests
    {
        private static DataGenerated Vector(string name)
        {
            return new DataGenerated { DisplayName = name };
        }

        [Fact]
        public void ListsTheVectorsAndKeepsThePickWhileItIsStillOffered()
        {
            var a = Vector("a");
            var b = Vector("b");
            var c = Vector("c");
            using (var box = new VectorSelectionBox())
            {
                box.DataVectors = new IDataVector[] { a, b };
                Assert.True(box.NoneVectorSelected);

                box.SelectedVector = b;
                box.DataVectors = new IDataVector[] { c, b };
                Assert.Same(b, box.SelectedVector);
                Assert.Equal(new IDataVector[] { c, b }, box.DataVectors);

                box.DataVectors = new IDataVector[] { a };
                Assert.True(box.NoneVectorSelected);
            }
        }
    }
}
