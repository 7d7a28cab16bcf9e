/*
 * Checks that running the typed-factory setup twice on one Windsor container leaves exactly one
 * TypedFactoryFacility registered, and that IGenericFactory still resolves afterwards.
 */
using Castle.Facilities.TypedFactory;
using Castle.Windsor;
using DortaTor.Csa.Factories;
using Xunit;

namespace DortaTor.Csa.CastleSupport.Tests
{
    public class ContainerExtensionsTests
    {
        [Fact]
        public void TypeFactorySetupCanRunTwiceOnOneContainer()
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory();

            container.InitializeTypeFactory();

            Assert.Single(container.Kernel.GetFacilities(), f => f is TypedFactoryFacility);
            Assert.NotNull(container.Resolve<IGenericFactory>());
        }
    }
}
