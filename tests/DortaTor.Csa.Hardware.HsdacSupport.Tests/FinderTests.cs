using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Hardware.HsdacSupport.Tests
{
    public class FinderTests
    {
        /// <summary>
        /// A board repository that knows no boards.
        /// </summary>
        private sealed class EmptyRepository : IEvalComponentRepository
        {
            public IEnumerable<IComponentInfo> ComponentInfoCollection => Enumerable.Empty<IComponentInfo>();

            public IEvalComponentLoader GetComponent(string componentId) => throw new KeyNotFoundException(componentId);
        }

        [Fact]
        public void FinderFindsNoBoardWhenTheBoardServiceAttachesNone()
        {
            using (var finder = new HsdacControllerFinder(new EmptyRepository(), TransactionBroker.Empty()))
            {
                var attached = 0;
                finder.ControllerAttached += (s, e) => attached++;

                finder.Refresh();

                Assert.Empty(finder.ControllerList);
                Assert.Equal(0, attached);
            }
        }
    }
}
