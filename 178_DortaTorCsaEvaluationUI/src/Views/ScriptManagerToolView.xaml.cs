/*
 * Hosts the script manager tool panel, whose list of scripts sits in a Telerik grid. Each
 * constructor builds a ScriptManagerToolViewModel from the services it is given and sets it as the
 * DataContext. The overloads differ only in how many services they pass on. Mouse handlers turn
 * grid gestures into view model calls. A right-click first sets the grid's current item to the row
 * under the pointer, and the context menu's click then acts on that item. A double-click opens the
 * script in the current cell's row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.UI.Device.ViewModels;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.UI.Management;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DortaTor.Csa.Sessions;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    ///     This class handles the input form to allow scripts to be created/edited/loaded.
    /// </summary>
    public partial class ScriptManagerToolView : IToolView
    {
        public const string ViewName = "Script Manager";
        public const string ViewIdentifier = "tool.scriptmanagertool";

        public ScriptManagerToolView(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager )
        {
            InitializeComponent();
            DataContext = new ScriptManagerToolViewModel(fileDialogService, messageBox, scriptManager);
        }

        public ScriptManagerToolView(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager, ObjectStore objectStore, PlatformMonitor platformMonitor, IEvalSystemManager systemManager)
        {
            InitializeComponent();
            DataContext = new ScriptManagerToolViewModel(fileDialogService, messageBox, scriptManager, objectStore, platformMonitor, systemManager);
        }

        public ScriptManagerToolView(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager, ObjectStore objectStore, PlatformMonitor platformMonitor, IEvalSystemManager systemManager, ISessionManager sessionManager)
        {
            InitializeComponent();
            DataContext = new ScriptManagerToolViewModel(fileDialogService, messageBox, scriptManager, objectStore, platformMonitor, systemManager, sessionManager);
        }

        public ScriptManagerToolView(IFileDialogService fileDialogService, IMessageBoxService messageBox, IScriptManager scriptManager, ObjectStore objectStore, PlatformMonitor platformMonitor, IEvalSystemManager systemManager, ISessionManager sessionManager, CodeGeneration.Interfaces.ICodeGeneratorFactory generatorFactory)
        {
            InitializeComponent();
            DataContext = new ScriptManagerToolViewModel(fileDialogService, messageBox, scriptManager, objectStore, platformMonitor, systemManager, sessionManager, generatorFactory);
        }

        public string Header => ViewName;

        public string ViewId => ViewIdentifier;

        public void Close()
        {
        }

        public void Open()
        {
        }

        private void ListItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as ScriptManagerToolViewModel;
            // The current cell's DataContext is the row's bound item. If the grid or the cell is
            // missing, the null-conditional chain gives null and nothing is opened.
            var dataItem = (sender as RadGridView)?.CurrentCell?.DataContext;
            if (dataItem != null)
                viewModel?.OpenSelectedScript(dataItem as IScriptNode);
        }

        private void CommandContextMenuOnClick(object sender, RoutedEventArgs e)
        {
            if (sender is RadContextMenu menu)
            {
                // menu.UIElement is the grid the menu is attached to. Its CurrentItem was set by
                // RadGridViewMouseRightButtonDown, so the node removed is the row that was
                // right-clicked.
                var node = (menu.UIElement as RadGridView)?.CurrentItem as IScriptNode;
                ((ScriptManagerToolViewModel) DataContext)?.RemoveFromListCommand.Execute(node);
            }
        }

        private void RadGridViewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is RadGridView radGridView)
            {
                // Only a click that lands on a TextBlock selects a row. A click anywhere else sets
                // CurrentItem to null, so a later context-menu command gets a null node.
                var clickedItem = e.OriginalSource as TextBlock;
                radGridView.CurrentItem = clickedItem?.DataContext;
            }
        }
    }
}
