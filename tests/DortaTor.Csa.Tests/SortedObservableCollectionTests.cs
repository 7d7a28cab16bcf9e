/*
 * Checks that an item in a SortedObservableCollection may only be moved where the sort order stays
 * intact.
 */
using System;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class SortedObservableCollectionTests
    {
        [Fact]
        public void MoveToTheRightKeepsTheOrder()
        {
            var items = new SortedObservableCollection<int>(new[] { 2, 2, 5 }, (a, b) => a.CompareTo(b));

            items.Move(0, 1);
            // Moving index 0 to 1 swaps the two 2s and keeps the order, but index 2 would put a 2
            // after the 5 and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => items.Move(0, 2));

            Assert.Equal(new[] { 2, 2, 5 }, items);
        }
    }
}
