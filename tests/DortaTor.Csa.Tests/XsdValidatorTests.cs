/*
 * Checks that XsdValidator, once it has a schema from AddSchema, rejects a failing document and
 * then still accepts a valid one read afterwards, handing back its root element. The documents
 * name no schema themselves, so the added schema is what validates them.
 */
using System;
using System.IO;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class XsdValidatorTests
    {
        [Fact]
        public void ValidFileReadAfterAnInvalidOneIsValid()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-xsdv-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "Board.xsd"),
                    "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"Board\"><xs:complexType>" +
                    "<xs:attribute name=\"Clock\" type=\"xs:int\" /></xs:complexType></xs:element></xs:schema>");
                File.WriteAllText(Path.Combine(folder, "bad.xml"), "<Board Clock=\"fast\" />");
                File.WriteAllText(Path.Combine(folder, "good.xml"), "<Board Clock=\"100\" />");
                var validator = new XsdValidator();
                Assert.True(validator.AddSchema(Path.Combine(folder, "Board.xsd")));

                // Reading the invalid file first checks that errors from one read do not carry
                // over into the next.
                Assert.False(validator.ReadAndValidate(Path.Combine(folder, "bad.xml"), out _));
                Assert.True(validator.ReadAndValidate(Path.Combine(folder, "good.xml"), out var element));
                // The returned element is the parsed root, so its Clock attribute can be read as
                // text.
                Assert.Equal("100", (string)element.Attribute("Clock"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
