/*
 * Exercises three validators: an enumeration validator that ValidatorFactory builds from
 * name-to-text pairs, a range validator with a step size, and PluginXmlCache validating XML files
 * on disk against the schema each one names. The XML test writes its schema and documents into a
 * new temporary folder and deletes that folder in finally, so runs never share files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void EnumerationValidatorAcceptsOnlyItsElements()
        {
            // The factory returns an untyped object, and the cast relies on it implementing
            // IValidator<int> for the int element type. The text values "0" and "1" must therefore
            // become ints, since Validate(1) passes.
            var validator = (IValidator<int>)ValidatorFactory.CreateEnumerationValidator(typeof(int), new Dictionary<string, string> { { "Low", "0" }, { "High", "1" } });

            Assert.True(validator.Validate(1).IsNone);
            Assert.True(validator.Validate(2).IsError);
            // Adding a second element under the existing name "Low" throws even with a new value,
            // so element names stay unique.
            Assert.Throws<ArgumentException>(() => ((VirtualEnumerationValidator<int>)validator).AddElement("Low", 5));
        }

        [Fact]
        public void RangeValidatorRejectsValueAboveMaxAndStepsStopAtMax()
        {
            var validator = new VirtualRangeValidator<int>(0, 10, 4);

            Assert.True(validator.Validate(11).IsError);
            // 4 plus the step 4 gives 8. From 8 a step would reach 12, which is above the maximum
            // 10, so the result stops at 10.
            Assert.Equal(8, validator.ApplyIncrement(4));
            Assert.Equal(10, validator.ApplyIncrement(8));
        }

        [Fact]
        public void XmlCacheValidatesFileAgainstTheSchemaItNames()
        {
            // The GUID-named folder keeps repeated or parallel runs apart, and
            // xsi:noNamespaceSchemaLocation="Board.xsd" in the documents is found relative to it.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-xsd-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "Board.xsd"),
                    "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"Board\"><xs:complexType>" +
                    "<xs:attribute name=\"Clock\" type=\"xs:int\" /></xs:complexType></xs:element></xs:schema>");
                const string Head = "<Board xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"Board.xsd\" ";
                File.WriteAllText(Path.Combine(folder, "good.xml"), Head + "Clock=\"100\" />");
                File.WriteAllText(Path.Combine(folder, "bad.xml"), Head + "Clock=\"fast\" />");
                // plain.xml names no schema, so ValidateXml returns null for it instead of an
                // empty error list, even though its Clock value would fail the schema.
                File.WriteAllText(Path.Combine(folder, "plain.xml"), "<Board Clock=\"fast\" />");
                var cache = new PluginXmlCache();

                Assert.Empty(cache.ValidateXml(Path.Combine(folder, "good.xml")).Errors);
                // "fast" is not an xs:int, which gives exactly one error.
                Assert.Single(cache.ValidateXml(Path.Combine(folder, "bad.xml")).Errors);
                Assert.Null(cache.ValidateXml(Path.Combine(folder, "plain.xml")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
