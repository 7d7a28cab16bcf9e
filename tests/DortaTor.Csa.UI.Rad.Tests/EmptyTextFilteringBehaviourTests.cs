/*
 * Checks that EmptyTextFilteringBehaviour, given search text of only whitespace, returns the whole
 * item list in its order, including an item that is also among the escaped ones.
 */
namespace DortaTor.Csa.UI.Rad.Tests
{
    using DortaTor.Csa.UI.Rad.Behaviors;
    using Telerik.Windows.Controls;
    using Xunit;

    public class EmptyTextFilteringBehaviourTests
    {
        [Fact]
        public void BlankSearchTextShowsTheWholeList()
        {
            var behaviour = new EmptyTextFilteringBehaviour();
            var items = new[] { "REG_CONFIG", "REG_STATUS" };
            var escaped = new object[] { "REG_STATUS" };

            Assert.Equal(items, behaviour.FindMatchingItems("  ", items, escaped, null, TextSearchMode.Contains));
        }
    }
}
