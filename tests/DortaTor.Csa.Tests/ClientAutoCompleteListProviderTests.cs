/*
 * Checks ClientAutoCompleteListProvider on Python text, where the word before the caret chooses
 * the options and LengthEntered counts its typed characters.
 */
using System.Linq;
using DortaTor.Csa.Scripting;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ClientAutoCompleteListProviderTests
    {
        [Fact]
        public void WordOnANewLineIsCompletedAndAnEmptyPrefixEntersNothing()
        {
            var provider = new ClientAutoCompleteListProvider();
            var script = "x = 1\ncl";

            Assert.True(provider.HasOptions(script, script.Length, "Python"));
            Assert.Equal(new[] { "client" }, provider.Options.ToArray());
            // The two characters 'cl' after the newline are what a chosen option replaces.
            Assert.Equal(2, provider.LengthEntered);

            // Nothing typed yet: all options, and no typed characters to replace.
            Assert.True(provider.HasOptions(string.Empty, 0, "Python"));
            Assert.Equal(0, provider.LengthEntered);
        }
    }
}
