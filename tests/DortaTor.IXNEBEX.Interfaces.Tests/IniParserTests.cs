/*
 * Checks how INIparser splits text: keys before any header go to the "" section, ';' starts a
 * comment that is cut off while the space before it stays in the value, '=' inside a value is
 * kept, spaces around the separating '=' are dropped, and a missing key reads as null.
 */
using DortaTor.Utility;
using Xunit;

namespace DortaTor.IXNEBEX.Interfaces.Tests
{
    public class IniParserTests
    {
        [Fact]
        public void ReadsKeysBySectionAndDropsComments()
        {
            var ini = new INIparser("top=1\r\n[Board]\r\nName=AD9122 ; the board\r\n; only a comment\r\n[Clock]\r\nRate=1e9\r\n");

            Assert.Equal("1", ini.Section[""].Values["top"]);
            Assert.Equal("AD9122 ", ini.Section["Board"].Values["Name"]);
            Assert.Equal("1e9", ini.Section["Clock"].Values["Rate"]);
            Assert.Null(ini.Section["Clock"].Values["Name"]);
        }

        [Fact]
        public void KeepsTheWholeValueAndDropsSpacesAroundTheEqualsSign()
        {
            var ini = new INIparser("[Board]\r\nKey=dGVzdA==\r\nName = AD9122\r\n");

            Assert.Equal("dGVzdA==", ini.Section["Board"].Values["Key"]);
            Assert.Equal("AD9122", ini.Section["Board"].Values["Name"]);
        }
    }
}
