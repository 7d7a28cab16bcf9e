/*
 * Checks that UtilityExtensions.SetNamespace returns a copy whose elements are in the given
 * namespace, with leaf text and attribute values kept.
 */
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.UI.Extensions;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class UtilityExtensionsTests
    {
        [Fact]
        public void SetNamespaceKeepsTheValuesOfLeafElements()
        {
            XNamespace ns = "urn:test";
            var element = XElement.Parse("<Board><Name>EVAL</Name><Chip Id=\"1\">ADC</Chip></Board>");

            var copy = UtilityExtensions.SetNamespace(element, ns);

            Assert.Equal("EVAL", (string)copy.Element(ns + "Name"));
            Assert.Equal("ADC", (string)copy.Element(ns + "Chip"));
            // The attribute is found under its plain name, so the copy leaves attribute names
            // outside the namespace.
            Assert.Equal("1", (string)copy.Element(ns + "Chip").Attribute("Id"));
        }
    }
}
