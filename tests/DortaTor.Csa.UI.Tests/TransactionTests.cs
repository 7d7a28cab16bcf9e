/*
 * Runs UI transactions through the static transaction manager: opening the plug-in manager through
 * a command fetched by id from CommandManager, navigating to an object's path, and showing a tool
 * tab at a dock position. ManagePlugins records its parameter and sets Abort from CloseAborts, so
 * each test decides whether the command counts as aborted.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Transactions;
using Xunit;

namespace DortaTor.Csa.UI.Tests
{
    public class TransactionTests
    {
        public TransactionTests()
        {
            // Each test gets a new class instance, so the manager is set up again before every
            // test.
            Transactions.Start();
        }

        private sealed class ManagePlugins : CommandBase, IAbortCommand
        {
            public object Parameter { get; private set; }

            public bool Abort { get; set; }

            public bool CloseAborts { get; set; }

            public override void Execute(object parameter)
            {
                this.Parameter = parameter;
                // Abort is decided during Execute, taken from CloseAborts.
                this.Abort = this.CloseAborts;
            }
        }

        [Fact]
        public void OpenPluginManagerRunsTheManagePluginsCommandWithTheSearchId()
        {
            var command = new ManagePlugins();
            // The dictionary key is the id the transaction asks CommandManager for; any other key
            // would make Factory throw KeyNotFoundException.
            var commands = new CommandManager(new Factory<CommandBase>(new Dictionary<string, CommandBase> { ["Csa.ManagePlugins"] = command }));
            var open = new OpenPluginManagerTransaction(commands) { PluginSearchId = "Board.AD9208" };

            TransactionManager.ExecuteTransaction(open);

            Assert.Equal("Board.AD9208", command.Parameter);
            // The bool result is true here because the command did not abort.
            Assert.True(((ITransactionResult<bool>)open).Result);
        }

        [Fact]
        public void OpenPluginManagerReportsFalseWhenTheCommandIsAborted()
        {
            var command = new ManagePlugins { CloseAborts = true };
            var commands = new CommandManager(new Factory<CommandBase>(new Dictionary<string, CommandBase> { ["Csa.ManagePlugins"] = command }));
            var open = new OpenPluginManagerTransaction(commands);

            TransactionManager.ExecuteTransaction(open);

            // With CloseAborts set the command reports Abort, so the result is false; no
            // PluginSearchId is given in this case.
            Assert.False(((ITransactionResult<bool>)open).Result);
        }

        [Fact]
        public void NavigateToPathOpensTheViewOfTheObjectAndFailsForAnObjectWithoutOne()
        {
            var store = new ObjectStore();
            var board = new Node("Board");
            store.AddAsChild(board);
            store.AddAsChild(new Node("Hidden"));
            var docking = new Docking();
            var navigation = new NavigationService(docking, new ViewStore(store, new[] { new Provider("Hidden") }, docking));

            // Setting Context to the node gives the transaction its path, as the assertion on Path
            // shows.
            var navigate = new NavigateToPathTransaction(navigation, store) { Context = board };
            // Executing the transaction's command directly, not through the manager, also opens
            // the view.
            navigate.Command.Execute(null);

            Assert.Equal("Root::Board", navigate.Path);
            Assert.Equal("Root::Board", docking.Work.Single().View.ViewId);

            navigate.Path = "Root::Hidden";
            // The node has no view, so the transaction fails. The failure is recorded on the
            // transaction instead of thrown, and no second tab opens.
            TransactionManager.ExecuteTransaction(navigate);
            Assert.True(navigate.HasException);
            Assert.Single(docking.Work);
        }

        [Fact]
        public void ShowToolTabDocksTheToolViewOfTheIdAtThePositionGiven()
        {
            var docking = new Docking();
            var tool = new View("tool.acehelp");
            var tools = new ToolViewStore(new Factory<IToolView>(new Dictionary<string, IToolView> { ["tool.acehelp"] = tool }), docking);
            var show = new ShowToolTabTransaction(tools, docking);

            // The parameter is the tool id and the dock position joined by a comma; Bottom becomes
            // TabDockPosition.Bottom.
            show.Command.Execute("tool.acehelp,Bottom");

            Assert.Same(tool, docking.Tools.Single().View);
            Assert.Equal(TabDockPosition.Bottom, docking.ToolPositions.Single());
        }
    }
}
