using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Hardware.SdpSupport.Tests
{
    public class CsaControllerFinderTests
    {
        [Fact]
        public void SdpFinderScansTheSdpManagerStandInAndFindsNoBoard()
        {
            var repository = new EmptyRepository();
            var broker = TransactionBroker.Empty();
            using (var sdp = new CsaControllerFinder(repository, broker))
            {
                var aggregate = new AggregateFinder(new NoFactory(), new IControllerFinder[] { sdp }, repository, broker);

                aggregate.Refresh();

                // A finder whose scan throws is unregistered; this one stays and reports no controller.
                Assert.Same(sdp, Assert.Single(aggregate.Finders));
                Assert.Empty(sdp.ControllerList);
                Assert.Empty(aggregate.ControllerList);
            }
        }

        private sealed class EmptyRepository : IEvalComponentRepository
        {
            public IEnumerable<IComponentInfo> ComponentInfoCollection => Enumerable.Empty<IComponentInfo>();

            public IEvalComponentLoader GetComponent(string componentId) => throw new KeyNotFoundException(componentId);
        }

        private sealed class NoFactory : IGenericFactory
        {
            public TService Create<TService>() => throw new NotSupportedException();

            public TService GetById<TService>(string id) => throw new NotSupportedException();

            public void Release<TService>(TService instance)
            {
            }
        }
    }
}
