/*
 * Exercises the device view designer end to end. Two tests build the view model through
 * PluginHost.Load from plug-in folders, one written into a per-test temp folder from BoardManifest
 * and one found under the checkout's bin/Plugins. They check the device list, sub-device
 * reordering, saving and reopening, and the block gallery. The third test drives
 * CommandInterpreter through the in-memory Channel and a Windows stub with fixed handles, so
 * requests and responses flow with no pipe or real window. xUnit makes a new instance per test, so
 * each test gets its own folder, created in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DeviceViewDesigner.Communication;
using DeviceViewDesigner.DataObjects;
using DeviceViewDesigner.ViewModels;
using DortaTor.Csa.Evaluation.UI.Device;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Plugins.Extensions;
using Xunit;

namespace DeviceViewDesigner.Tests
{
    public class DesignerTests : IDisposable
    {
        // A board plug-in whose board holds its device view (a diagram and the sub-devices it steps through), and that
        // brings a user-defined block.
        private const string BoardManifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd"">
  <Extensions>
    <Extension Id=""TESTBOARD"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.BoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration>
        <Board xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd"">
          <Info ComponentId=""TESTBOARD"" Name=""Test Board"" />
          <DeviceModel xmlns=""DortaTor/Csa/Evaluation/DeviceModel.xsd"" Component=""TESTBOARD"" IsSubDeviceNavigationEnabled=""true"">
            <SubDeviceSequence>
              <SubDevice Id=""ADC"" VisibilityParameterId=""adc-on"" />
              <SubDevice Id=""DAC"" VisibilityParameterId="""" />
            </SubDeviceSequence>
            <RadDiagram><Shapes /><Connections /></RadDiagram>
          </DeviceModel>
        </Board>
      </Configuration>
    </Extension>
    <Extension Id=""GAINBLOCK"" Service=""DortaTor.Csa.Evaluation.Devices.Block, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.UI.Device.Blocks.GainBlock, DortaTor.Csa.Evaluation.UI"" />
  </Extensions>
</Plugin>";

        /// <summary>
        /// A fresh GUID suffix per instance keeps separate test runs from sharing a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dvdtests-" + Guid.NewGuid().ToString("N"));

        public DesignerTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        /// <summary>
        /// The recursive delete removes the plug-in folder and the saved files that the tests write
        /// under it.
        /// </summary>
        public void Dispose() => Directory.Delete(this.folder, true);

        /// <summary>
        /// The test board's plug-in folder.
        /// </summary>
        private string WriteBoardPlugin()
        {
            // The folder is named as id.version, holding a nuspec with the matching id and version
            // and a manifest named after the id. The expected device names, such as
            // Board.Test.TESTBOARD, carry this id as their prefix.
            var pluginFolder = Path.Combine(this.folder, "Board.Test.1.0.0");
            Directory.CreateDirectory(pluginFolder);
            File.WriteAllText(Path.Combine(pluginFolder, "Board.Test.nuspec"), @"<?xml version=""1.0""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd""><metadata><id>Board.Test</id><version>1.0.0</version><authors>DortaTor</authors><description>Board.Test</description></metadata></package>");
            File.WriteAllText(Path.Combine(pluginFolder, "Board.Test.extensions.xml"), BoardManifest);
            return pluginFolder;
        }

        /// <summary>
        /// An installed plug-in folder: bin/Plugins of the checkout.
        /// </summary>
        private static string InstalledPlugin(string id)
        {
            // Walks up from the test binary's folder until it finds the solution file that marks
            // the checkout root. If no ancestor holds it, Parent reaches null and the next
            // FullName access throws.
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "DortaTor.slnx")))
            {
                folder = folder.Parent;
            }

            // The id is used as a folder name under bin/Plugins of that root, and nothing here
            // checks that the folder exists.
            return Path.Combine(folder.FullName, "bin", "Plugins", id);
        }

        [Fact]
        public void TheDesignerLoadsABoardsDeviceViewAndSavesItWithTheChangesMade()
        {
            // The designer's start loads a shipped board plug-in (no device view) and one whose board holds its view.
            var viewModel = PluginHost.Load(new[] { InstalledPlugin("Board.ADA2200"), this.WriteBoardPlugin() })();
            // This is read before any device is selected. The asserts below expect this same
            // object to show TESTBOARD's items after SelectDevice.
            var sequence = viewModel.SubDeviceSequence;

            // The list starts with a (none) entry, then one name per board extension, made of the
            // package id, a dot and the extension id. The GAINBLOCK block extension is not listed
            // as a device.
            Assert.Equal(new[] { "(none)", "Board.ADA2200.ADA2200", "Board.Test.TESTBOARD" }, viewModel.Devices.Select(d => d.Name));
            viewModel.SelectDevice("Board.ADA2200.ADA2200");
            // The shipped board resolves to its own eval-board class, and its sub-device sequence
            // is empty because that plug-in carries no device view.
            Assert.Equal("Board.ADA2200.ADA2200EvalBoard", viewModel.GetDevice("Board.ADA2200.ADA2200").GetType().FullName);
            Assert.Empty(viewModel.DeviceBlock.SubDeviceSequence);
            viewModel.SelectDevice("Board.Test.TESTBOARD");

            // Component comes from the Component attribute of the DeviceModel element in
            // BoardManifest.
            Assert.Equal("TESTBOARD", viewModel.DeviceBlock.Component);
            // The order follows SubDeviceSequence in the manifest, and DAC's empty
            // VisibilityParameterId does not drop it from the list.
            Assert.Equal(new[] { "ADC", "DAC" }, sequence.Items.Select(i => i.SubDeviceId));
            Assert.True(sequence.IsSubDeviceNavigationEnabled);

            // Moving DAC up is written back to the device view, which is saved and opened again.
            sequence.MoveItemUpCommand.Execute(sequence.Items[1]);
            // The file is saved into the per-test folder so that Dispose removes it.
            var file = Path.Combine(this.folder, "TESTBOARD.xml");
            viewModel.Save(file);

            // The saved root is the DeviceModel element itself, not the whole plug-in manifest,
            // and it keeps the diagram.
            var saved = XElement.Load(file);
            Assert.Equal("DeviceModel", saved.Name.LocalName);
            Assert.Contains(saved.Elements(), e => e.Name.LocalName == "RadDiagram");
            // A second view model built with no extensions shows that OpenFile alone restores the
            // device view from the saved file.
            var reopened = new DeviceViewDesignerViewModel(Enumerable.Empty<Extension>(), new DiagramDeviceBlockFactory(), null, null);
            reopened.OpenFile(file);
            // The reversed order shows that moving Items[1] up reached the saved DeviceBlock, not
            // only the displayed list.
            Assert.Equal(new[] { "DAC", "ADC" }, reopened.DeviceBlock.SubDeviceSequence.Select(i => i.SubDeviceId));
            Assert.Equal("TESTBOARD", reopened.DeviceBlock.Component);
        }

        [Fact]
        public void TheBlockGalleryListsTheEvaluationBlocksAndThePluginsUserDefinedBlocksEachOfWhichCreatesItsBlock()
        {
            // Only the written plug-in is loaded, so the gallery holds the built-in evaluation
            // blocks plus GAINBLOCK.
            var gallery = PluginHost.Load(new[] { this.WriteBoardPlugin() })().BlockGallery;

            // Comparing the count with the number of distinct names checks that no name appears
            // twice.
            Assert.Equal(gallery.Count, gallery.Select(i => i.Name).Distinct().Count());
            Assert.IsType<ADCBlock>(gallery.Single(i => i.Name == "ADCBlock").CreateBlock());
            // The plug-in's block comes last, through the user-defined block extension point.
            Assert.Equal("Board.Test.GAINBLOCK", gallery.Last().Name);
            // CreateBlock instantiates the Implementation type named by the GAINBLOCK extension in
            // the manifest.
            Assert.IsType<GainBlock>(gallery.Last().CreateBlock());
        }

        [Fact]
        public void TheServerAnswersAWindowHandleRequestWithTheWindowsHandles()
        {
            // Channel takes the place of the named-pipe server, and its Receive pushes a message
            // in as if a client had sent it.
            var server = new Channel();
            var windows = new Windows();
            // The name given to StartServer reaches the server through SetName and is checked
            // below through Name.
            new CommandInterpreter(server, windows).StartServer("dvd");

            // Each request is serialized as a client would send it, and the interpreter answers
            // through SendMessage into Sent.
            server.Receive(new WindowHandleRequest(WindowSetEnum.DeviceViewDesigner, string.Empty, "Board.Test.TESTBOARD").Serialize());
            // With no handles from the factory, the second request is answered with an error
            // response instead of handles.
            windows.Handles = null;
            server.Receive(new WindowHandleRequest(WindowSetEnum.DeviceViewDesigner, string.Empty, "Board.Test.OTHER").Serialize());

            Assert.Equal("dvd", server.Name);
            // Requested holds the extension ids in arrival order, so both requests reached the
            // factory even though the second one failed.
            Assert.Equal(new[] { "Board.Test.TESTBOARD", "Board.Test.OTHER" }, windows.Requested);
            var answer = WindowHandleResponse.Deserialize(server.Sent[0]);
            // The handles come back as the numbers that Windows was constructed with.
            Assert.Equal(0x1001, answer.MainWindowHandle);
            Assert.Equal(0x1002, answer.ToolWindowHandle);
            var refused = WindowHandleResponse.Deserialize(server.Sent[1]);
            // A handle of -1 together with the error message marks the failed lookup.
            Assert.Equal(-1, refused.MainWindowHandle);
            Assert.Equal("Unable to get window handles", refused.ErrorMessage);
        }

        /// <summary>
        /// The host's side of the pipe: Mono has no message-mode named pipes on Linux, so the messages go in here.
        /// </summary>
        private sealed class Channel : IServer
        {
            /// <summary>
            /// Messages wait here until the interpreter drains them through GetMessages.
            /// </summary>
            private readonly Queue<string> received = new Queue<string>();

            public event EventHandler<EventArgs> NewMessageReceived;

            public string Name { get; private set; }

            public List<string> Sent { get; } = new List<string>();

            public void Receive(string message)
            {
                // Trailing newlines are dropped before queuing. The message is queued before the
                // event fires, so a handler that reads GetMessages from the event finds it.
                this.received.Enqueue(message.TrimEnd('\n'));
                this.NewMessageReceived?.Invoke(this, EventArgs.Empty);
            }

            public void SetName(string name) => this.Name = name;

            public void StartServer()
            {
            }

            public void SendMessage(string message) => this.Sent.Add(message);

            /// <summary>
            /// Drains the queue lazily: each message is removed only as the caller enumerates, and
            /// a message queued during enumeration is still returned.
            /// </summary>
            public IEnumerable<string> GetMessages()
            {
                while (this.received.Count > 0)
                {
                    yield return this.received.Dequeue();
                }
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The designer's windows: WPF windows do not open under Mono, so their handles are given here.
        /// </summary>
        private sealed class Windows : IWindowFactory
        {
            /// <summary>
            /// The two handles are distinct so the test can tell the main window from the tool
            /// window.
            /// </summary>
            public WindowHandles Handles { get; set; } = new WindowHandles(new IntPtr(0x1001), new IntPtr(0x1002));

            public List<string> Requested { get; } = new List<string>();

            /// <summary>
            /// Records every request and returns whatever Handles holds at that moment, including
            /// null. The path and showFileSection arguments are ignored.
            /// </summary>
            public WindowHandles GetWindows(string path, string extensionId, bool showFileSection)
            {
                this.Requested.Add(extensionId);
                return this.Handles;
            }
        }
    }
}
