/*
 * Checks ProgressIndicatorService, which runs an action in the background with an indicator and
 * reports through CurrentProviderUpdated as that indicator appears and goes, including when the
 * action throws. Also checks ContextManager, which hands the context of the view navigated to on
 * to context-aware consumers and tool views. The background tests wait on events with a 20-second
 * limit instead of sleeping, so they finish as soon as the expected number of updates arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Services;
using Xunit;

namespace DortaTor.Csa.UI.Tests
{
    public class ServiceTests
    {
        private sealed class Consumer : IContextAware
        {
            public IObjectNode Context { get; set; }
        }

        [Fact]
        public void AProgressActionRunsInTheBackgroundAndItsIndicatorGoesAwayWhenItEnds()
        {
            var service = new ProgressIndicatorService();
            var updates = new List<bool>();
            var done = new ManualResetEventSlim();
            service.CurrentProviderUpdated += (s, e) =>
            {
                // Updates can arrive from the background thread, so adding to the list is locked.
                lock (updates)
                {
                    updates.Add(e.Data);
                }

                if (updates.Count == 3)
                {
                    // The handler sets done on the third update, so the wait below ends exactly
                    // when the expected sequence is complete.
                    done.Set();
                }
            };
            ProgressIndicator seen = null;

            service.StartProgressAction(indicator =>
            {
                seen = service.CurrentProvider;
                indicator.Label = "Updating";
                indicator.UpdateProgress(40);
            });

            Assert.True(done.Wait(20000));
            Assert.Equal(new[] { true, false, true }, updates);
            Assert.Equal(40, seen.PercentProgress);
            // Once the action ends, the service clears CurrentProvider, while the captured
            // indicator keeps its last progress of 40.
            Assert.Null(service.CurrentProvider);
            // Progress is a percentage, so 101 is out of range and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => seen.UpdateProgress(101));
        }

        [Fact]
        public void TheIndicatorOfAProgressActionThatFailsGoesAwayToo()
        {
            var service = new ProgressIndicatorService();
            var removed = new ManualResetEventSlim();
            var updates = 0;
            service.CurrentProviderUpdated += (s, e) =>
            {
                // Interlocked, because updates can come from the background thread; the second
                // update is the one taken as the indicator going away.
                if (Interlocked.Increment(ref updates) == 2)
                {
                    removed.Set();
                }
            };

            // The exception is thrown inside the background action. The test only needs the
            // indicator to be removed afterwards; the exception does not reach the test.
            service.StartProgressAction(indicator => throw new InvalidOperationException("The board did not answer."));

            Assert.True(removed.Wait(20000));
            Assert.Null(service.CurrentProvider);
        }

        [Fact]
        public void TheContextOfTheViewNavigatedToGoesToEveryContextAwareConsumer()
        {
            Transactions.Start();
            var store = new ObjectStore();
            var board = new Node("Board");
            store.AddAsChild(board);
            var docking = new Docking();
            var views = new ViewStore(store, new[] { new Provider() }, docking);
            var navigation = new NavigationService(docking, views);
            var tool = new ContextTool();
            var tools = new ToolViewStore(new Factory<IToolView>(new Dictionary<string, IToolView> { ["tool.context"] = tool }), docking);
            // Opening the tool first puts it in the tool store, so the manager can reach it when
            // the context changes.
            tools.GetToolView("tool.context");
            var consumer = new Consumer();
            var manager = new ContextManager(navigation, TransactionManager.TransactionBroker, views, tools, new[] { consumer });
            // The manager acts only after Start, and the test disposes it at the end.
            manager.Start();

            navigation.NavigateTo("Root::Board", NavigationMode.NewTab);

            // Both the plain consumer and the tool must receive the very node behind the view.
            Assert.Same(board, consumer.Context);
            Assert.Same(board, tool.Context);
            manager.Dispose();
        }

        private sealed class ContextTool : IToolView, IContextAware
        {
            public IObjectNode Context { get; set; }

            public string Header => "Context";

            public string ViewId => "tool.context";

            public void Open()
            {
            }

            public void Close()
            {
            }
        }
    }
}
