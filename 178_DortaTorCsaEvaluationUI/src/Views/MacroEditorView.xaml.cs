namespace DortaTor.Csa.Evaluation.UI.Views
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using DortaTor.Csa.Dialogs;
	using DortaTor.Csa.Evaluation.Boards;
	using DortaTor.Csa.Evaluation.UI.Controls;
	using DortaTor.Csa.Evaluation.UI.Models;
	using DortaTor.Csa.Evaluation.UI.ViewModels;
	using DortaTor.Csa.Objects;
	using DortaTor.Csa.UI.Dialogs;
	using DortaTor.Csa.UI.Management;
	using static Telerik.Windows.Controls.ChildrenOfTypeExtensions;
	using static Telerik.Windows.Controls.ParentOfTypeExtensions;
	using AttachedHardwareItem = DortaTor.Csa.Hardware.UI.ViewModels.AttachedHardwareItem;
	using IControllerComponent = DortaTor.Csa.Hardware.Interfaces.IControllerComponent;
	using RadDropDownButton = Telerik.Windows.Controls.RadDropDownButton;
	using EventArgs = System.EventArgs;
	using MouseEventArgs = System.Windows.Input.MouseEventArgs;
	using MessageBoxButton = DortaTor.Csa.Dialogs.MessageBoxButton;
	using MessageBoxImage = DortaTor.Csa.Dialogs.MessageBoxImage;
	using MessageBoxResult = DortaTor.Csa.Dialogs.MessageBoxResult;

	/// <summary>
	/// Interaction logic for MacroEditorView.xaml
	/// </summary>
	public partial class MacroEditorView : UserControl, IWorkView, IDynamicTabView, IObjectNodeView
	{
		public delegate Point GetDragDropPosition(IInputElement theElement);

		/// <summary>
		/// The view id.
		/// </summary>
		public const string ViewIdentifier = "workview.macroplayer";

		// We'll be managing copying and pasting so need a holding space.
		private static List<MacroCommand> copiedMacros = null;

		private readonly MacroViewModel viewModel = null;

		private int previousRowIndex = -1;

		private Macro playMacro = null;

		private bool blankRowAdded = false;

		private bool held = false;

		private bool editing = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="MacroEditorView"/> class.
		/// </summary>
		/// <param name="viewModel">
		/// The view model.
		/// </param>
		public MacroEditorView(MacroViewModel viewModel)
		{
			viewModel.AssertNotNull(nameof(viewModel));

			InitializeComponent();
			this.DataContext = this.viewModel = viewModel;
			this.Toolbar = new ScriptRunnerToolbarView(viewModel);
			MacroCommandsDataGrid.Drop += this.MacroCommandsDataGrid_Drop;
		}

		/// <summary>
		/// The header changed.
		/// </summary>
		public event EventHandler<EventArgs<string>> HeaderChanged = null;

		/// <summary>
		/// The context changed.
		/// </summary>
		public event EventHandler<EventArgs> ContextChanged = null;

		/// <summary>
		/// Gets the toolbar for this view.
		/// </summary>
		/// <returns>The system.windows.uielement.</returns>
		public UIElement Toolbar { get; }

		/// <summary>
		/// Gets or sets the macro from the evaluation tab control.
		/// </summary>
		public IObjectNode ObjectNode
		{
			get
			{
				return playMacro;
			}

			set
			{
				// Create changed event args to be fired after assignment
				var e = new ValueChangedEventArgs<IObjectNode>(Context, value);
			
				// Unsubscribe the OnNameChanged event handler from the incumbent macro
				playMacro.RunIfType<Macro>(m => m.NameChanged -= this.PlayMacroOnNameChanged);

				// assign
				playMacro = value as Macro;

				// Subscribe the OnNameChanged event handler to the new macro
				playMacro.RunIfType<Macro>(m => m.NameChanged += this.PlayMacroOnNameChanged);

				// Bind the subordinate datagrid to the macro
				MacroCommandsDataGrid.DataContext = playMacro;

				// Tell the host organization that the context has changed
				e.Raise(this, ref this.ContextChanged);
			}
		}

		/// <summary>
		/// Gets the context.
		/// </summary>
		public IObjectNode Context
		{
			get
			{
				return playMacro;
			}
		}

		/// <summary>
		/// Gets the header.
		/// </summary>
		public string Header
		{
			get
			{
				return playMacro.Name;
			}
		}

		/// <summary>
		/// Gets the view id.
		/// </summary>
		public string ViewId
		{
			get
			{
				// The id includes the macro name, so renaming the macro changes the view id.
				return ViewIdentifier + "." + this.Header;
			}
		}

		/// <summary>
		/// Opens the view.
		/// </summary>
		public void Open()
		{
		}

		/// <summary>
		/// Closes this view.
		/// </summary>
		public void Close()
		{
			// Unsubscribe the OnNameChanged event handler
			playMacro.RunIfType<Macro>(m => m.NameChanged -= PlayMacroOnNameChanged);
		}

		/// <summary>
		/// Deletes the selected macro commands.
		/// </summary>
		/// <param name="sender">
		/// The sender parameter.
		/// </param>
		/// <param name="e">
		/// The e parameter.
		/// </param>
		private void DataGrid_DeleteOnKeyDown(object sender, KeyEventArgs e)
		{
			// While a TextBox is being edited, Delete edits the text instead of removing rows.
			if (!this.editing && e.Key == Key.Delete)
			{
				PromptDeleteCommands();
			}
		}

		private void PromptDeleteCommands()
		{
			// Only top-level rows are deleted. Nested rows in the selection are ignored.
			var topLevelSelectedCommands = this.MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToList().Where(command => command.IsTopLevel);

			if (topLevelSelectedCommands.Any())
			{
				// Confirm that the user wants to delete
				var dialogService = new WpfMessageBoxService();
				var messageBoxParameters = new MessageBoxParameters("Are you sure you want to delete?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

				if (dialogService.ShowMessageBox(messageBoxParameters) == MessageBoxResult.Yes)
				{
					topLevelSelectedCommands.ForEach(m =>
					{
						playMacro.ClearCommand(m);
					});
				}
			}
		}

		#region Drag & Drop of DataGrid rows

		private bool IsTheMouseOnTargetRow(Visual theTarget, GetDragDropPosition pos)
		{
			var posBounds = VisualTreeHelper.GetDescendantBounds(theTarget);
			var mousePos = pos((IInputElement)theTarget);
			return posBounds.Contains(mousePos);
		}

		private void MacroCommandsDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
		{
			var command = (MacroCommand)e.Row.DataContext;
			// This reads the grid's DataContext, which the ObjectNode setter sets to the current
			// macro.
			var playMacro = (Macro)((DataGrid)sender).DataContext;

			// Get the command textbox on this row
			// Set the textbox content to the short command if the user is not editing - otherwise it gets cut off
			var textBox = e.Row.FindChildByType<TextBox>();
			// The text is set only for rows still in the macro. Rows being regenerated for removed
			// commands keep their text.
			if (textBox != null && playMacro.MacroCommands.Contains(command))
			{
				textBox.Text = command.PrefixedShortCommand;
			}
		}

		private DataGridRow GetDataGridRowItem(int index)
		{
			// While containers are still being generated, every index reports no row, so a hit
			// test finds nothing.
			if (this.MacroCommandsDataGrid.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
			{
				return null;
			}

			return this.MacroCommandsDataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
		}

		/// <summary>
		/// Gets the index of the selected datagrid row
		/// </summary>
		/// <param name="pos">A method that returns the current mouse position.</param>
		/// <param name="isClick">Whether or not this was a mouse click on an already selected item</param>
		/// <returns>The index of the selected row.</returns>
		private int GetDataGridItemCurrentRowIndex(GetDragDropPosition pos, bool isClick)
		{
			int curIndex = -1;
			for (int i = 0; i < this.MacroCommandsDataGrid.Items.Count; i++)
			{
				var itm = this.GetDataGridRowItem(i);
				if (itm != null)
				{
					if (isClick)
					{
						// If this was a mouse click, see if the mouse is on the selected item
						if (itm.InputHitTest(Mouse.GetPosition(itm)) != null)
						{
							curIndex = i;
							break;
						}
						else
						{
							continue;
						}
					}

					// otherwise it was a drag event, so see if the mouse is in the row
					if (IsTheMouseOnTargetRow(itm, pos))
					{
						curIndex = i;
						break;
					}
				}
			}

			return curIndex;
		}

		/// <summary>
		/// Manages the dragging of datagrid rows
		/// </summary>
		/// <param name="sender">The row</param>
		/// <param name="e">The click/drag event</param>
		private void DragDropHelper(object sender, MouseEventArgs e)
		{
			// In the MouseDown event, you can't capture a click on the selected control,
			// so you can't see if it's already selected
			// In the MouseMove event, you can't see where the the mouse is any more
			// So, capture the current row index on MouseDown, and if it's on the selected row
			// start the drag, using that index
			if (e.LeftButton == MouseButtonState.Pressed && !held)
			{
				// Capture the row index while the button is down. The Drop handler moves rows only
				// when this is 0 or more, and it compares it with the row the mouse ends on.
				previousRowIndex = GetDataGridItemCurrentRowIndex(e.GetPosition, true);
				if (previousRowIndex < 0)
				{
					return;
				}

				// Setting this manually had been causing problems when clicking on unselected rows,
				// so adding an extra condition that previousRowIndex must be >= 0
				this.MacroCommandsDataGrid.SelectedIndex = previousRowIndex;
				var selectedMacroCommand = MacroCommandsDataGrid.Items[previousRowIndex] as MacroCommand;

				if (selectedMacroCommand == null || !selectedMacroCommand.IsTopLevel)
				{
					return;
				}

				// This blocks any new drag while one is running, because every PreviewMouseMove
				// with the left button pressed comes back through here. It is cleared when the drag
				// ends, in the Drop handler and in TextBoxLostFocus.
				held = true;

				// We need this call to the dispatcher to push back the DoDragDrop call until after all other events have processed
				// Otherwise it fails (But mouse up never fires after)
				var txtBox = sender as TextBox;
				if (txtBox != null)
				{
					// The drag starts through the dispatcher only when the sender is the cell's
					// TextBox. A press on the surrounding DockPanel starts it at once.
					txtBox.Dispatcher.BeginInvoke(
						new Action(() =>
						{
							try
							{
								// Then if that row is selected, start the drag and drop
								if (System.Windows.DragDrop.DoDragDrop(MacroCommandsDataGrid, selectedMacroCommand, DragDropEffects.Move) != DragDropEffects.None)
								{
									this.MacroCommandsDataGrid.SelectedItem = selectedMacroCommand;
								}
							}
							catch (System.Runtime.InteropServices.COMException)
							{
								// DoDragDrop is flakey on windows 7. Seems to work ok on Win 10.
							}
							finally
							{
								held = false;
							}
						}));
				}
				else
				{
					if (System.Windows.DragDrop.DoDragDrop(this.MacroCommandsDataGrid, selectedMacroCommand, DragDropEffects.Move) != DragDropEffects.None)
					{
						this.MacroCommandsDataGrid.SelectedItem = selectedMacroCommand;
					}

					held = false;
				}
			}
		}

		/// <summary>
		/// Executes the datagrid row drag and drop
		/// </summary>
		/// <param name="sender">The grid.</param>
		/// <param name="e">The Drop event args.</param>
		private void MacroCommandsDataGrid_Drop(object sender, DragEventArgs e)
		{
			// Reset first so that every early return below still lets the next drag start.
			held = false;

			if (previousRowIndex < 0)
			{
				return;
			}

			// Only look for a drop onto the row. We don't care where.
			int currentRowIndex = GetDataGridItemCurrentRowIndex(e.GetPosition, false);
			if (currentRowIndex < 0)
			{
				return;
			}

			if (currentRowIndex == previousRowIndex)
			{
				return;
			}

			if (sender is DataGrid)
			{
				var sourceMacros = MacroCommandsDataGrid.SelectedItems.Cast<MacroCommand>();
				var target = MacroCommandsDataGrid.Items[currentRowIndex] as MacroCommand;
				// Intersect keeps the macro's own order, so the moved block stays in list order
				// whatever order the rows were selected in.
				playMacro.MoveCommands(playMacro.MacroCommands.Intersect<MacroCommand>(sourceMacros), target);
			}
		}

		#endregion

		#region Selection Context Menu Handling

		private void CommandContextMenuOnOpened(object sender, RoutedEventArgs e)
		{
			// Enable paste only if the command list in memory is not empty
			if (sender is ContextMenu menu)
			{
				// This match depends on the "Paste" header text in the XAML.
				var paste = menu.Items.OfType<MenuItem>().FirstOrDefault( i => i.Header.ToString().Trim().ToLower() == "paste");
				if (paste != null)
				{
					// Paste is enabled only when a copy or cut left a list. An empty copy result
					// is stored as null so that Paste stays disabled.
					paste.IsEnabled = copiedMacros != null;
				}
			}
		}

		private void CommandContextMenuOnClick(object sender, RoutedEventArgs e)
		{
			if (sender is ContextMenu menu)
			{
				if (e.Source is MenuItem clickedItem && clickedItem.Header != null)
				{
					// This is set only for entries inside a submenu, such as the pause durations
					// under "Insert Pause".
					var topMenu = clickedItem.ParentOfType<MenuItem>();

					if (menu.DataContext is MacroCommand clickedCommand)
					{
						// CUT 

						if (clickedItem.Header.ToString().StartsWith("cut", StringComparison.OrdinalIgnoreCase))
						{
							// If there are multiple selections, cut all selected items. Otherwise cut the right clicked item
							if (this.MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().Any())
							{
								copiedMacros = GetMacrosToCopy(clickedCommand);

								if (copiedMacros.Count > 0)
								{
									// Now delete the selected items
									copiedMacros.ForEach(m =>
									{
										playMacro.ClearCommand(m);
									});

									// If the deletion results in an empty datagrid, we need to strip the blank row
									// out as soon as the datagrid is initialized back up.
									blankRowAdded = playMacro.MacroCommands.Count == 0;

									if (blankRowAdded)
									{
										playMacro.MacroCommands.Insert(0, new MacroCommand(string.Empty));
									}
								}
							}
						// COPY 
						}
						else if (clickedItem.Header.ToString().StartsWith("copy", StringComparison.OrdinalIgnoreCase))
						{
							// If there are multiple selections, copy all selected items. Otherwise copy the right clicked item
							copiedMacros = GetMacrosToCopy(clickedCommand);
							if (!copiedMacros.Any())
							{
								copiedMacros = null;
							}

						// PASTE
						}
						else if (clickedItem.Header.ToString().StartsWith("paste", StringComparison.OrdinalIgnoreCase))
						{
							if (copiedMacros != null)
							{
								// Get the index of the clicked command in the macro
								int insertAt = playMacro.MacroCommands.IndexOf(clickedCommand);

								if (insertAt >= 0)
								{
									// Now find the bottom of the subcommands list, if there are any
									// so the pasted commands go after the subcommands of the clicked one,
									// not directly under this top level one
									insertAt++;
									while (insertAt < playMacro.MacroCommands.Count
												&& !playMacro.MacroCommands[insertAt].IsTopLevel)
									{
										insertAt++;
									}

									// Now we have the target index for copying
									if (copiedMacros != null)
									{
										// reverse the order, as Insert adds the objects backwards
										copiedMacros.Reverse();

										copiedMacros.ForEach(m =>
										{
											// New commands are built from the command text, so the
											// pasted rows are separate objects from the copied
											// ones.
											playMacro.MacroCommands.Insert(insertAt, new MacroCommand(m.Command));
										});

										// Now take the blank card out
										if (blankRowAdded)
										{
											playMacro.MacroCommands.RemoveAt(0);
											blankRowAdded = false;
										}

										// A paste works once. Clearing the list disables Paste the
										// next time the menu opens.
										copiedMacros = null;
									}
								}
							}
						
						// ADD // INSERT
						}
						else if (clickedItem.Header.ToString().StartsWith("add", StringComparison.OrdinalIgnoreCase))
						{
							// Insert at the selected index, which puts the new row above the
							// selection. Nothing is added when the selected row is nested or
							// nothing is selected.
							int insertPoint = MacroCommandsDataGrid.SelectedIndex;
							var selectedItem = (MacroCommand)this.MacroCommandsDataGrid.SelectedItem;
							if (selectedItem != null && selectedItem.IsTopLevel)
							{
								// The blank command is created with Skip set.
								var macroToInsert = new MacroCommand(string.Empty)
								{
									Skip = true
								};

								playMacro.MacroCommands.Insert(insertPoint, macroToInsert);
							}
						
						// DELETE
						}
						else if (clickedItem.Header.ToString().StartsWith("delete", StringComparison.OrdinalIgnoreCase))
						{
							// Utilize existing delete method
							PromptDeleteCommands();
						
						// PROMOTE
						}
						else if (clickedItem.Header.ToString().StartsWith("< promote", StringComparison.OrdinalIgnoreCase))
						{
							var promoteCommands = MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToList();

							if (promoteCommands.Count > 0)
							{
								// Promoting multiple commands
								promoteCommands.ForEach(m => { m.Level = m.Level > 0 ? m.Level - 1 : m.Level; });
							}
							else
							{
								// Promoting just the right clicked one
								if (clickedCommand.Level > 0)
								{
									clickedCommand.Level--;
								}
							}

						// DEMOTE
						}
						else if (clickedItem.Header.ToString().StartsWith("> demote", StringComparison.OrdinalIgnoreCase))
						{
							var demoteCommands = MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>().ToList();

							if (demoteCommands.Count > 0)
							{
								// Demoting multiple commands
								demoteCommands.ForEach(m => { m.Level++; });
							}
							else
							{
								// Demoting just the right clicked one
								clickedCommand.Level++;
							}
						
						// PAUSE INSERTION
						}
						else if (topMenu != null && topMenu.Header != null
								&& topMenu.Header.ToString().StartsWith("insert pause", StringComparison.OrdinalIgnoreCase))
						{
							// The Tag holds the pause length in milliseconds. An entry with a
							// missing or non-numeric Tag does nothing.
							if (clickedItem.Tag != null && int.TryParse(clickedItem.Tag.ToString(), out int pause))
							{
								int targetColumn = playMacro.MacroCommands.IndexOf(clickedCommand);

								if (targetColumn >= 0)
								{
									// Now find the bottom of the subcommands list, if there are any
									// so the pause goes after the subcommands of the clicked one,
									// not directly under this top level one
									targetColumn++;
									while (targetColumn < playMacro.MacroCommands.Count
												&& !playMacro.MacroCommands[targetColumn].IsTopLevel)
									{
										targetColumn++;
									}

									var pauseCommand = new DortaTor.Csa.UI.Transactions.PauseTransaction { MilliSecondPause = pause };
									// A pause is always added at level 0.
									playMacro.MacroCommands.Insert(targetColumn, new MacroCommand(pauseCommand, 0));
								}
							}
						}
					}
				}
			}
		}

		private void ContextSelectorOnDropDownOpening(object sender, RoutedEventArgs e)
		{
			// Find all applicable subsystems and build the context list.
			var dropdown = sender as RadDropDownButton;
			var command = (dropdown?.DataContext as MacroCommand);
			var dropdownContent = dropdown?.DropDownContent as FrameworkElement;

			// Commands without a target path cannot be redirected to a subsystem, so the dropdown
			// stays as it is.
			if (dropdown == null || command == null || dropdownContent == null || string.IsNullOrEmpty(command.TargetPath))
			{
				// No subsystem support for trackless command targets
				return;
			}

			// Find any supporting subsystems
			var subsystems = viewModel.MatchingSubsystems(command).ToList();

			if (subsystems.Count == 0)
			{				
				// If there are no subsystems in the project that can support the command target context path,
				// show the NoSubsystemPanel with the target context path and hide the ChooseSubsystemPanel.
				var noSubText = $"There are no subsystems attached to support target context \"{NodePath.TrimParent(command.TargetPath).TrimStart('.')}\".\r\n\nPlease attach a supporting subsystem and try again.";

				// Show the panel with the message text
				dropdownContent.ChildrenOfType<FrameworkElement>().First(c => c.Name == "NoSubsystemPanel").Visibility = Visibility.Visible;
				dropdownContent.ChildrenOfType<FrameworkElement>().First(c => c.Name == "NoSubsystemPanel").DataContext = new { Text = noSubText };

				dropdownContent.ChildrenOfType<FrameworkElement>().First(c => c.Name == "ChooseSubsystemPanel").Visibility = Visibility.Collapsed;
				return;
			}
			else
			{
				// Hide the unable to find subsystem warning panel
				dropdownContent.ChildrenOfType<FrameworkElement>().First(c => c.Name == "NoSubsystemPanel").Visibility = Visibility.Collapsed;

				// Populate the list in the configure subsystem panel
				var items = new List<AttachedHardwareItem>();
				subsystems.ForEach(ss =>
				{
					// Add the first control component controller
				var controlComponent = ss.Components.OfType<IControllerComponent>().FirstOrDefault();
					if (controlComponent?.Controller != null)
					{
						items.Add(new AttachedHardwareItem(controlComponent.Controller));
					}
				});

				var myControls = dropdownContent.ChildrenOfType<FrameworkElement>().First(c => c.Name == "ChooseSubsystemPanel");
				myControls.Visibility = Visibility.Visible;
				myControls.DataContext = new { List = items };
			}

			// Set the labels on the dropdown, depending on controls and multi selection circumstances
			var labels = dropdownContent.ChildrenOfType<FrameworkElement>().First(c => c.Name == "ChooseSubsystemPanel").ChildrenOfType<Label>().ToList();
			// The labels are read by position, in XAML order: this command, then the selected
			// commands, then all commands. The "selected" label is shown only when more than one
			// row is selected.
			for (int i = 0; i < labels.Count; i++)
			{
				switch (i)
				{
					case 0:
						labels[i].Content = "Apply to this command";
						labels[i].DataContext = new List<MacroCommand> { command }.AsEnumerable();
						break;
					case 1:
						labels[i].Content = "Apply to selected commands";
						labels[i].DataContext = this.MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>();
						labels[i].Visibility = this.MacroCommandsDataGrid.SelectedItems.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
						break;
					case 2:
						labels[i].Content = "Apply to all commands";
						labels[i].DataContext = this.MacroCommandsDataGrid.Items.OfType<MacroCommand>();
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// When User Selects to "Apply', the potential commands arrive as a collection in the data context of the label.
		/// Cast the collection from the dropdown as a collection of macro commands
		/// Iterate and apply context by replacing existing context node path (first path segment) with the "HW Alias" selected
		/// </summary>
		/// <param name="sender">The label that the user has selected (Apply To.../ Apply to all commands)</param>
		/// <param name="e">The system.windows.input.mousebuttoneventargs</param>
		private void ContextSelectorOnMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Hide the drop down list.
			var theLabel = sender as FrameworkElement;
			var drop = theLabel?.ParentOfType<RadDropDownButton>();
			if (drop == null)
			{
				return;
			}

			// The dropdown closes before any checks, so an apply with nothing chosen still closes
			// it.
			drop.IsOpen = false;

			var targetMUlitiple = theLabel.DataContext as IEnumerable<MacroCommand>;
			if (targetMUlitiple == null)
			{
				return;
			}

			var myCommand = drop.DataContext as MacroCommand;

			var dropdown = drop.DropDownContent as FrameworkElement;
			var subListBox = dropdown?.ChildrenOfType<ListBox>().FirstOrDefault();
			var hardwareitem = subListBox?.SelectedItem as AttachedHardwareItem;

			if (hardwareitem == null || myCommand == null)
			{
				return;
			}

			var subsystems = viewModel.MatchingSubsystems(myCommand);

			// Find a subsystem to use as the pivot
			var componentsubsystem = subsystems.FirstOrDefault(ss => ss.Components.OfType<IControllerComponent>().Any(ctrlComp => ctrlComp.Controller != null && ctrlComp.Controller.Equals(hardwareitem.Controller)));
			if (componentsubsystem == null)
			{
				return;
			}

			// Pivot the context on all the commands for that context
			// Redirect because the context may be several nodes long
			targetMUlitiple.Where(cmd => cmd.IsContextAware).ToList().ForEach(cmd =>
			{
			// Only context-aware commands are changed. Redirect swaps the leading part of the path
			// for the subsystem's path name, so deeper nodes stay the same.
			cmd.TargetPath = NodePath.Redirect(cmd.TargetPath, componentsubsystem.GetPathName());
			});
		}

		#endregion

		/// <summary>
		/// Removes the blank row that was added for an emptied command list once the view is loaded.
		/// </summary>
		/// <param name="sender">
		/// The sender parameter.
		/// </param>
		/// <param name="e">
		/// The e parameter.
		/// </param>
		private void MacroEditorViewOnLoaded(object sender, RoutedEventArgs e)
		{
			if (blankRowAdded)
			{
				// This removes the placeholder row that a cut of every row left at index 0.
				playMacro.MacroCommands.RemoveAt(0);
				blankRowAdded = false;
			}
		}

		private void PlayMacroOnNameChanged(object sender, ValueChangedEventArgs<string> args)
		{
			// Notify the container that the header has changed
			new EventArgs<string>(Header).Raise(this, ref HeaderChanged);
		}

		private void TextBoxPreviewDragEnter(object sender, DragEventArgs e)
		{
			// Marking the drag as handled stops the TextBox from treating a dragged row as text,
			// so the drop reaches the grid.
			e.Handled = true;
		}

		#region Event Handlers of mouse events and focus events designed to show the overflow

		private void MacroCommandsDataGridMouseMove(object sender, MouseEventArgs e)
		{
			this.Cursor = Cursors.SizeNS;
		}

		private void TextBoxGotFocus(object sender, RoutedEventArgs e)
		{
			var tb = sender as TextBox;
			var aCommand = tb?.DataContext as MacroCommand;

			if (aCommand != null)
			{
				// If the command was nested, then don't present the ability to edit it.
				if (!aCommand.IsTopLevel)
				{
					// Nested commands are never edited here.
					tb.IsReadOnly = true;
					return;
				}

				// Otherwise, restore the full command and expand the input area
				tb.IsReadOnly = false;
				tb.Text = aCommand.Command;
				tb.Background = Brushes.White;
				tb.BorderThickness = new Thickness(1);
				editing = true;
			}
		}

		private void TextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			var tb = sender as TextBox;
			MacroCommand aCommand = tb?.DataContext as MacroCommand;

			if (aCommand != null && aCommand.IsTopLevel)
			{
				// Change the text in the command property to be utilized.
				if (aCommand.Command != tb.Text)
				{
					// IsRecording is set only while the edit is applied and is cleared afterwards.
					this.viewModel.IsRecording = true;
					playMacro.EditMacroCommand(aCommand, tb.Text);
					this.viewModel.IsRecording = false;
				}

				// Now return it to the appropriate command text
				tb.Text = aCommand.PrefixedShortCommand;

				// Shrink the size of the input area
				tb.BorderThickness = new Thickness(0);

				// Hide the carat
				tb.Background = Brushes.Transparent;

				held = false;
				editing = false;
			}
		}

		#endregion

		#region Service methods

		private List<MacroCommand> GetMacrosToCopy(MacroCommand command)
		{
			// Join runs over the grid's Items, so the result follows row order, not the order in
			// which rows were clicked.
			var copiedMacros = MacroCommandsDataGrid.SelectedItems.Count > 0
							 ? this.MacroCommandsDataGrid.Items.OfType<MacroCommand>()
								   .Join(
									   this.MacroCommandsDataGrid.SelectedItems.OfType<MacroCommand>(),
									   o => o,
									   i => i,
									   (o, i) => o).ToList()
							 : new List<MacroCommand> { command };

			return TrimCopiedMacro(copiedMacros);
		}

		private List<MacroCommand> TrimCopiedMacro(List<MacroCommand> macroCommands)
		{
			// Trim all the nested commands at the top of the list until we find a top level one
			while (macroCommands.Count > 0 && !macroCommands[0].IsTopLevel)
			{
				macroCommands.RemoveAt(0);
			}

			if (macroCommands.Count > 0)
			{
				// The last top-level command brings its nested rows, so a copy never cuts a block
				// short at the end.
				macroCommands.AddRange(playMacro.GetSubCommands(macroCommands.Last()));
				macroCommands.TrimExcess();
			}

			return macroCommands;
		}

		#endregion
	}
}
