/*
 * Tests AggregateFinder, which runs the refresh of each registered controller finder and gathers
 * their controllers into one list. It also raises attach and detach events for those controllers.
 * The tests pair it with the clock controller finder, built over an empty repository and a
 * recording USB notifier. They also use ListFinder, whose controllers are fixed and whose refresh
 * can be made to throw.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.ClockSupport;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Hardware.Tests
{
    public class AggregateFinderTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test gets its own
        /// empty repository and broker.
        /// </summary>
        private readonly EmptyRepository repository = new EmptyRepository();
        private readonly ITransactionBroker broker = TransactionBroker.Empty();

        [Fact]
        public void ClockFinderScansThroughTheDriverStandInAndFindsNoBoard()
        {
            var notifier = new RecordingUsbNotifier();
            // Constructing the clock finder registers one device class with the notifier; Dispose
            // removes it again, as the second test shows.
            var clock = new ClockControllerFinder(this.repository, this.broker, notifier);
            var aggregate = new AggregateFinder(new NamedFactory(), new IControllerFinder[] { clock }, this.repository, this.broker);

            aggregate.Refresh();

            // A finder whose scan throws (no driver library, missing entry point) is unregistered.
            Assert.Same(clock, Assert.Single(aggregate.Finders));
            // With no boards found, the clock finder stays registered but contributes no
            // controllers.
            Assert.Empty(clock.ControllerList);
            Assert.Empty(aggregate.ControllerList);
            Assert.Single(notifier.Registered);
        }

        [Fact]
        public void ClockFinderDisposedNoLongerListensForUsbEvents()
        {
            var notifier = new RecordingUsbNotifier();
            var clock = new ClockControllerFinder(this.repository, this.broker, notifier);

            clock.Dispose();

            Assert.Empty(notifier.Registered);
        }

        [Fact]
        public void RefreshRunsEveryFinderAndAnnouncesEachNewControllerOnce()
        {
            var finder = new ListFinder(new TestController("A", this.broker, "Test"), new TestController("B", this.broker, "Test"));
            var clock = new ClockControllerFinder(this.repository, this.broker, new RecordingUsbNotifier());
            var aggregate = new AggregateFinder(new NamedFactory(), new IControllerFinder[] { clock, finder }, this.repository, this.broker);
            var attached = new List<IController>();
            aggregate.ControllerAttached += (sender, e) => attached.Add(e.ControllerSource);

            // The second refresh finds the same two controllers, yet the attached list still holds
            // A and B once each.
            aggregate.Refresh();
            aggregate.Refresh();

            Assert.Equal(new[] { "A", "B" }, attached.Select(c => c.HardwareId));
            Assert.Equal(attached, aggregate.ControllerList);
            Assert.Equal(2, aggregate.Finders.Count());
        }

        [Fact]
        public void FinderThatFailsIsUnregisteredReleasedAndItsControllersDetached()
        {
            var finder = new ListFinder(new TestController("A", this.broker, "Test"));
            var factory = new NamedFactory();
            var aggregate = new AggregateFinder(factory, new IControllerFinder[] { finder }, this.repository, this.broker);
            var detached = new List<IController>();
            aggregate.ControllerDetached += (sender, e) => detached.Add(e.ControllerSource);
            aggregate.Refresh();

            // Turning on Fail makes the next DoRefresh throw before any controller is attached.
            finder.Fail = true;
            aggregate.Refresh();

            Assert.Empty(aggregate.Finders);
            Assert.Empty(aggregate.ControllerList);
            // The aggregate hands the failed finder back through the factory's Release, which
            // NamedFactory records.
            Assert.Same(finder, Assert.Single(factory.Released));
            Assert.Equal("A", Assert.Single(detached).HardwareId);
        }
    }
}
