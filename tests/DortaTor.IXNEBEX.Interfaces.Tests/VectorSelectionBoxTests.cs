/*
 * Drives VectorSelectionBox directly. One test sets DataVectors and SelectedVector and checks that
 * the pick survives a new list that still holds it and falls back to none otherwise. The other
 * draws each combo item by calling ComboBox's protected OnDrawItem through reflection, then checks
 * that the warning picture is still shown for a selected vector that the client check rejects.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using Xunit;

namespace DortaTor.IXNEBEX.Interfaces.Tests
{
    public class VectorSelectionBoxTests
    {
        private static DataGenerated Vector(string name)
        {
            // Only DisplayName is set; the tests need nothing more from a vector.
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
                // b moves to another position in the new list and stays selected.
                box.DataVectors = new IDataVector[] { c, b };
                Assert.Same(b, box.SelectedVector);
                Assert.Equal(new IDataVector[] { c, b }, box.DataVectors);

                // b is no longer offered, so the selection falls back to none.
                box.DataVectors = new IDataVector[] { a };
                Assert.True(box.NoneVectorSelected);
            }
        }

        [Fact]
        public void DrawingTheListKeepsTheSelectedVectorsClientWarning()
        {
            var a = Vector("a");
            using (var box = new VectorSelectionBox())
            using (var bitmap = new Bitmap(200, 20))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                // The client check marks only vector a as not OK, with a warning level and text.
                box.Initialize("IXNEBEX3", (b, v, s) => new ClientData { IsOK = v != a, Level = "Warn", Title = "a", Text = "a is not usable" });
                box.VectorLengthMinimum = 0;
                box.DataVectors = new IDataVector[] { a };
                box.SelectedVector = a;
                var combo = box.Controls.OfType<ComboBox>().Single();

                // The open list draws a, then None.
                for (var index = 0; index < combo.Items.Count; index++)
                {
                    // OnDrawItem is protected, so it is called through reflection with each item
                    // index in turn, drawing onto the bitmap's graphics. Drawing the None item
                    // after a must not hide a's warning.
                    typeof(ComboBox).GetMethod("OnDrawItem", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(combo, new object[] { new DrawItemEventArgs(graphics, combo.Font, new Rectangle(0, 0, 200, 20), index, DrawItemState.None) });
                }

                Assert.True(box.Controls.OfType<PictureBox>().Single().Visible);
            }
        }
    }
}
