/*
 * Checks that EnumerationElement compares and hashes by content even with a null name, so an equal
 * new element is found and different values stay distinct.
 */
using System.Collections.Generic;
using DortaTor.Csa.Classes;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class EnumerationElementTests
    {
        [Fact]
        public void AnElementWithoutANameCanBeHashed()
        {
            var elements = new HashSet<EnumerationElement<int>> { new EnumerationElement<int>(null, 1), new EnumerationElement<int>(null) };

            Assert.Contains(new EnumerationElement<int>(null, 1), elements);
            Assert.Equal(2, elements.Count);
        }
    }
}
