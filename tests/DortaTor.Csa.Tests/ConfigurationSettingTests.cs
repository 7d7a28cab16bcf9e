/*
 * Checks that Clone copies child settings, gives the copies the clone as Parent, and leaves the
 * original child attached to the original.
 */
using DortaTor.Csa.Settings;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class ConfigurationSettingTests
    {
        [Fact]
        public void CloneLeavesTheOriginalChildrenWithTheirParent()
        {
            var original = new ConfigurationSetting("Feed");
            var child = original.AddItem(new ConfigurationSetting("Url", "http://feed"));

            var clone = (ConfigurationSetting)original.Clone();

            Assert.Same(original, child.Parent);
            Assert.NotSame(child, Assert.Single(clone.Items));
            Assert.Same(clone, Assert.Single(clone.Items).Parent);
        }
    }
}
