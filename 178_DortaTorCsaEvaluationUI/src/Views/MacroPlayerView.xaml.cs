using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.Tasks;
using DortaTor.Csa.UI.Transactions;
using Telerik.Windows.Controls;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.UI.Management.Interfaces;
using DortaTor.Csa.UI.Models;

namespace DortaTor.Csa.Evaluation.UI.Views
{
	/// <summary>
	/// Interaction logic for MacroPlayerView.xaml
	/// </summary>
	public class MacroPlayerView : UserControl, IWorkView, IContextProvider, IToolbarProvider, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		private static MacroCommand[] copiedMacros;
		private readonly UIElement toolbar;
		private readonly MacroViewModel viewModel;
		private Macro playMacro;
		private IDockingAdapter dockingAdapter;
		private int previousRowIndex = -1;
		private bool blankRowAdded;

		public MacroPlayerView(MacroViewModel viewModel)
		{
			InitializeComponent();
			if (viewModel == null) throw new ArgumentNullException("viewModel");
			DataContext = this.viewModel = viewModel;
			toolbar = new MacroPlayerToolbarView(viewModel);

			//assign event handlers
			MacroCommandsDataGrid.Drop += MacroCommandsDataGrid_Drop;
		}

		#region IWorkView

		public event EventHandler<EventArgs> ContextChanged;

		public UIElement Toolbar
		{
			get { return toolbar; }
		}

		public IObjectNode ObjectNode
		{
			get { return playMacro; }
			set
			{
				var e = new ValueChangedEventArgs<IObjectNode>(Context, value);
				playMacro.RunIfType<Macro>(m => m.NameChanged -= PlayMacroOnNameChanged);
				playMacro = value as Macro;
				playMacro.RunIfType<Macro>(m => m.NameChanged += PlayMacroOnNameChanged);
				MacroCommandsDataGrid.DataContext = playMacro;
				e.Raise(this, ref ContextChanged);
			}
		}

		public IObjectNode Context
		{
			get { return ObjectNode; }
		}

		public string Header
		{
			get { return playMacro.Name; }
		}

		public string ViewId
		{
			get { return "workview.macroplayer." + playMacro.Name; }
		}

		public void Open()
		{
		}

		public void Close()
		{
			playMacro.RunIfType<Macro>(m => m.NameChanged -= PlayMacroOnNameChanged);
		}

		#endregion

		#region CallbackDelegates

		public delegate Point GetDragDropPosition(IInputElement theElement);

		#endregion

		#region EventHandlers

		private void DataGrid_DeleteOnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
				this.PromptDeleteCommands();
		}

		private void PromptDeleteCommands()
		{
			var wpf = new WpfMessageBoxService();
			var parameters = new Dialogs.MessageBoxParameters("Are you sure you want to delete?", "Confirmation", Dialogs.MessageBoxButton.YesNo,
					Dialogs.MessageBoxImage.Question);
			var result = wpf.ShowMessageBox(parameters);
			if (result == Dialogs.MessageBoxResult.Yes)
			{
				var items = MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToList();
				if (items != null)
					items.ForEach(m => playMacro.MacroCommands.Remove(m));
			}
		}

		private bool IsTheMouseOnTargetRow(Visual theTarget, GetDragDropPosition pos)
		{
			Rect posBounds = VisualTreeHelper.GetDescendantBounds(theTarget);
			Point mousePos = pos((IInputElement)theTarget);
			return posBounds.Contains(mousePos);
		}

		private DataGridRow GetDataGridRowItem(int index)
		{
			if (MacroCommandsDataGrid.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
				return null;
			return MacroCommandsDataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
		}

		private int GetDataGridItemCurrentRowIndex(GetDragDropPosition pos, bool isClick =  false)
		{
			var curIndex = -1;
			for (var i = 0; i < MacroCommandsDataGrid.Items.Count; i++)
			{
				var itm = GetDataGridRowItem(i);
				if (null != itm)
				{
					if (isClick)
					{
						if (itm.InputHitTest(Mouse.GetPosition(itm)) != null)
						{
							curIndex = i;

							break;
						}
					}
					else if (IsTheMouseOnTargetRow(itm, pos))
					{
						curIndex = i;
						break;
					}
				}
			}
			return curIndex;
		}

		private void MacroCommandsDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			previousRowIndex = GetDataGridItemCurrentRowIndex(e.GetPosition, true);
			if (previousRowIndex < 0)
				return;

			MacroCommandsDataGrid.SelectedIndex = previousRowIndex;
			MacroCommand selectedCommand = MacroCommandsDataGrid.Items[previousRowIndex] as MacroCommand;
			if (selectedCommand == null)
				return;

			// Perform the drag and drop.
			DragDropEffects finalDropEffect = DragDrop.DoDragDrop(MacroCommandsDataGrid, selectedCommand, DragDropEffects.Move);

			// Check whether or not the drop completed successfully.
			if (finalDropEffect != DragDropEffects.None)
				MacroCommandsDataGrid.SelectedItem = selectedCommand;
		}

		private void MacroCommandsDataGrid_Drop(object sender, DragEventArgs e)
		{
			if (previousRowIndex < 0)
				return;
			int index = GetDataGridItemCurrentRowIndex(e.GetPosition);
			if (index < 0)
				return;
			if (index == previousRowIndex)
				return;
			if (sender is DataGrid)
			{
				var selectedCommands = MacroCommandsDataGrid.SelectedItems.Cast<MacroCommand>();
				var macroTarget = MacroCommandsDataGrid.Items[index] as MacroCommand;
				playMacro.MoveCommands(playMacro.MacroCommands.Intersect(selectedCommands).Reverse(), macroTarget);
			}
		}

		private void CommandContextMenuOnOpened(object sender, RoutedEventArgs e)
		{
			var contextMenu = sender as ContextMenu;
			if (contextMenu != null)
			{
				var pasteMenuItem = contextMenu.Items.OfType<MenuItem>().FirstOrDefault(i => i.Header.ToString().Trim().ToLower() == "paste");
				if (pasteMenuItem != null)
					pasteMenuItem.IsEnabled = copiedMacros != null;
			}
		}

		private void CommandContextMenuOnClick(object sender, RoutedEventArgs e)
		{
			var contextMenu = sender as ContextMenu;
			var menuItem = e.Source as MenuItem;
			if (contextMenu != null && menuItem != null && menuItem.Header != null)
			{
				var mainMenuItem = menuItem.ParentOfType<MenuItem>();
				var macroCommand = contextMenu.DataContext as MacroCommand;
				if (macroCommand != null)
				{
					// cut command
					if (menuItem.Header.ToString().StartsWith("cut", StringComparison.OrdinalIgnoreCase))
					{
						var items = MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToList();
						if (items != null)
						{
							copiedMacros = MacroCommandsDataGrid.SelectedItems.Count > 0 ?
								MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToArray() :
								new[] { macroCommand };
							items = copiedMacros.ToList();
							if (copiedMacros.Length < MacroCommandsDataGrid.Items.Count)
							{
								items.ForEach(m => playMacro.MacroCommands.Remove(m));
								blankRowAdded = false;
							}
							else
							{
								items.ForEach(m => playMacro.MacroCommands.Remove(m));
								playMacro.MacroCommands.Insert(0, new MacroCommand(string.Empty));
								blankRowAdded = true;
							}
						}
					}
					// copy command
					else if (menuItem.Header.ToString().StartsWith("copy", StringComparison.OrdinalIgnoreCase))
						copiedMacros = MacroCommandsDataGrid.SelectedItems.Count > 0 ?
							MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToArray()
							: new[] { macroCommand };
					// paste command
					else if (menuItem.Header.ToString().StartsWith("paste", StringComparison.OrdinalIgnoreCase))
					{
						if (copiedMacros != null)
						{
							int insertAt = playMacro.MacroCommands.IndexOf(macroCommand);
							if (insertAt >= 0)
							{
								for (insertAt++; insertAt < playMacro.MacroCommands.Count && !playMacro.MacroCommands[insertAt].IsTopLevel; insertAt++)
									;
								if (copiedMacros != null)
								{
									copiedMacros.Reverse().ToList().ForEach(m => playMacro.MacroCommands.Insert(insertAt, new MacroCommand(m.Command)));
									if (blankRowAdded)
									{
										playMacro.MacroCommands.RemoveAt(0);
										blankRowAdded = false;
									}
									copiedMacros = null;
								}
							}
						}
					}
					// delete command
					else if (menuItem.Header.ToString().StartsWith("delete", StringComparison.OrdinalIgnoreCase))
						PromptDeleteCommands();
					// Promote command
					else if (menuItem.Header.ToString().StartsWith("< promote", StringComparison.OrdinalIgnoreCase))
					{
						var items = MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToList();
						if (items.Count > 0)
							items.ForEach(m => m.Level = (m.Level > 0) ? m.Level - 1 : m.Level);
						else
						{
							if (macroCommand.Level > 0)
								macroCommand.Level--;
						}
					}
					// Demote command
					else if (menuItem.Header.ToString().StartsWith("> demote", StringComparison.OrdinalIgnoreCase))
					{
						var items = MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToList();
						if (items.Count > 0)
							items.ForEach(m => m.Level++);
						else
							macroCommand.Level++;
					}
					// insert pause
					else if (mainMenuItem != null && mainMenuItem.Header != null &&
						mainMenuItem.Header.ToString().StartsWith("insert pause", StringComparison.OrdinalIgnoreCase)
							&& menuItem.Tag != null)
					{
						int milliseconds;
						if (int.TryParse(menuItem.Tag.ToString(), out milliseconds))
						{
							int insertAt = playMacro.MacroCommands.IndexOf(macroCommand);
							if (insertAt >= 0)
							{
								insertAt++;
								for (; insertAt < playMacro.MacroCommands.Count && !playMacro.MacroCommands[insertAt].IsTopLevel; insertAt++)
									;
								var pauseTransaction = new PauseTransaction { MilliSecondPause = milliseconds };
								playMacro.MacroCommands.Insert(insertAt, new MacroCommand(pauseTransaction));
							}
						}
					}

				}
			}
		}

		private void ContextSelectorOnDropDownOpening(object sender, RoutedEventArgs e)
		{
			var ddb = sender as RadDropDownButton;
			var command = ddb?.DataContext as MacroCommand;
			var ddContent = ddb == null ? null : ddb.DropDownContent as FrameworkElement;
			if (ddb == null || command == null || ddContent == null ||
				string.IsNullOrEmpty(command.TargetPath)) return;
			var matchingSubsystems = viewModel.MatchingSubsystems(command).ToList();
			if (matchingSubsystems.Count == 0)
			{
				var errorMsg = $"There are no subsystems attached to support target context \"{command.TargetPath.TrimParent().TrimStart(new[] { '.' })}\".\r\n\n" +
				               "Please attach a supporting subsystem and try again.";
				ddContent.ChildrenOfType<FrameworkElement>()
					.First(c => c.Name == "NoSubsystemPanel").Visibility = Visibility.Visible;
				ddContent.ChildrenOfType<FrameworkElement>()
					.First(c => c.Name == "NoSubsystemPanel").DataContext = new
					{
						NoSubsystemMessage = errorMsg
					};
				ddContent.ChildrenOfType<FrameworkElement>()
					.First(c => c.Name == "ChooseSubsystemPanel").Visibility = Visibility.Collapsed;
			}
			else
			{
				ddContent.ChildrenOfType<FrameworkElement>()
					.First(c => c.Name == "NoSubsystemPanel").Visibility = Visibility.Collapsed;
				var items = new List<AttachedHardwareItem>();
				matchingSubsystems.ForEach(ss =>
				{
					var ctrlComp = ss.Components.OfType<IControllerComponent>().FirstOrDefault();
					if (ctrlComp != null && ctrlComp.Controller != null)
						items.Add(new AttachedHardwareItem(ctrlComp.Controller));
				});
				var panel = ddContent.ChildrenOfType<FrameworkElement>()
					.First(c => c.Name == "ChooseSubsystemPanel");
				panel.Visibility = Visibility.Visible;
				panel.DataContext = new
				{
					AttachedSubsystems = items
				};
				var labels = panel.ChildrenOfType<Label>().ToList();
				for (int i = 0; i < labels.Count; ++i)
				{
					switch (i)
					{
						case 0:
							labels[i].Content = "Apply to this command";
							labels[i].DataContext = new List<MacroCommand> { command }.AsEnumerable();
							break;
						case 1:
							labels[i].Content = "Apply to selected commands";
							labels[i].DataContext = MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>();
							labels[i].Visibility = MacroCommandsDataGrid.SelectedItems.Count > 1
								? Visibility.Visible : Visibility.Collapsed;
							break;
						case 2:
							labels[i].Content = "Apply to all commands";
							labels[i].DataContext = MacroCommandsDataGrid.Items.OfType<MacroCommand>();
							break;
					}
				}
			}
		}

		private void ContextSelectorOnMouseUp(object sender, MouseButtonEventArgs e)
		{
			var source = sender as FrameworkElement;
			var ddb = source?.ParentOfType<RadDropDownButton>();
			if (ddb == null) return;
			// close the DD
			ddb.IsOpen = false;
			// ReSharper disable once PossibleMultipleEnumeration
			if (!(source.DataContext is IEnumerable<MacroCommand>)) return;
			if (!(ddb.DataContext is MacroCommand)) return;
			FrameworkElement content = ddb.DropDownContent as FrameworkElement;
			ListBox hwlist = content?.ChildrenOfType<ListBox>().FirstOrDefault();
			AttachedHardwareItem hardwareitem = hwlist == null ? null : hwlist.SelectedItem as AttachedHardwareItem;

			var matchingCommand = ddb.DataContext as MacroCommand;
			if (hardwareitem == null || matchingCommand == null)
			{
				return;
			}
			IObjectNode context = viewModel.MatchingSubsystems(matchingCommand)
					.FirstOrDefault(
						ss => ss.Components.OfType<IControllerComponent>().Any(
							ctrlComp => ctrlComp.Controller != null && ctrlComp.Controller.Equals(hardwareitem.Controller)));
			if (context == null) return;
			((IEnumerable<MacroCommand>)source.DataContext)
			.Where(cmd => cmd.IsContextAware).ToList()
			.ForEach(cmd =>
			{
				cmd.TargetPath = NodePath.Redirect(cmd.TargetPath, context.GetPathName());
			});
		}

		private void MacroPlayerViewOnLoaded(object sender, RoutedEventArgs e)
		{
			if (blankRowAdded)
			{
				playMacro.MacroCommands.RemoveAt(0);
				blankRowAdded = false;
			}
			dockingAdapter = dockingAdapter ?? this.VisualParent<IDockingAdapter>();
		}

		private void PlayMacroOnNameChanged(object sender, ValueChangedEventArgs<string> args)
		{
			if (dockingAdapter == null || args == null || ObjectNode == null) return;
			var tab = dockingAdapter.WorkspaceTabs.FirstOrDefault(
					t => t.View != null && ReferenceEquals(t.View, this));
			if (tab != null)
				tab.Header = args.NewValue;
		}
        #endregion

		#region VariousXaml

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		internal System.Windows.Controls.DataGrid MacroCommandsDataGrid;

		private bool _contentLoaded;

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			System.Uri resourceLocater = new System.Uri("/DortaTor.Csa.Evaluation.UI;component/views/macroplayerview.xaml", System.UriKind.Relative);

			System.Windows.Application.LoadComponent(this, resourceLocater);
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					((DortaTor.Csa.Evaluation.UI.Views.MacroPlayerView)(target)).Loaded += new System.Windows.RoutedEventHandler(this.MacroPlayerViewOnLoaded);
					return;
				case 2:
					this.MacroCommandsDataGrid = ((System.Windows.Controls.DataGrid)(target));
					this.MacroCommandsDataGrid.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.DataGrid_DeleteOnKeyDown);
					return;
				case 3:
					((System.Windows.Controls.ContextMenu)(target)).Opened += new System.Windows.RoutedEventHandler(this.CommandContextMenuOnOpened);
					((System.Windows.Controls.ContextMenu)(target)).AddHandler(System.Windows.Controls.MenuItem.ClickEvent, new System.Windows.RoutedEventHandler(this.CommandContextMenuOnClick));
					return;
			}
			this._contentLoaded = true;
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 4:
					((System.Windows.Controls.StackPanel)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.MacroCommandsDataGrid_PreviewMouseLeftButtonDown);
					return;
				case 5:
					((Telerik.Windows.Controls.RadDropDownButton)(target)).DropDownOpening += this.ContextSelectorOnDropDownOpening;
					return;
				case 6:
					((Label)target).MouseUp += ContextSelectorOnMouseUp;
					break;
				case 7:
					((Label)target).MouseUp += ContextSelectorOnMouseUp;
					break;
				case 8:
					((Label)target).MouseUp += ContextSelectorOnMouseUp;
					break;
			}
		}

		#endregion
	}
}
