/*
 * Code-behind for the device parameter templates, which reaches parameter view models through each
 * sender's DataContext. Boolean-style buttons write an inverted value and then a restoring value
 * through transactions from the transaction broker, for bitfields, GPIO parameters and boolean
 * virtual parameters. When the view model has no parent device, GetIDevice finds one by walking up
 * the visual tree. The other handlers open folder or file pickers for path parameters and
 * configuration settings, route arrow buttons and arrow keys to an incrementable view model, and
 * rebuild a TextBox binding so its converter gets decimal places, prefix and units.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static DortaTor.Csa.CommonExtensions;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.UI.Management;

#pragma warning disable CA1001 // Types that own disposable fields should be disposable

namespace DortaTor.Csa.Evaluation.UI.Resources
{
    public partial class DeviceParameterStyles : ResourceDictionary
    {
        /// <summary>
        /// Handler for BOOL parameters buttons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonClick(object sender, EventArgs e)
        {
            // The handler is shared by bitfield, GPIO and virtual boolean buttons, so the kind of
            // parameter is found by type tests. A missing sender or view model falls through all
            // of them, and nothing is done.
            var element = sender as FrameworkElement;
            var parameterViewModel = element?.DataContext as DeviceParameterViewModel;
            var bitField = parameterViewModel?.Parameter as IBitField;
            if (bitField != null)
            {
                // We are a bitfield, push back to the controller
                var transaction = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
                // The view model's parent device is tried first; the visual-tree lookup below runs
                // only when it is null.
                transaction.Context = parameterViewModel.ParentDevice;
                transaction.BitfieldToWrite = bitField;

                // Emulate a click - this doesn't trigger the INotifyChange...
                if (transaction.Context == null)
                {
                    var device = GetIDevice(element);
                    if (device != null)
                    {
                        transaction.Context = device;
                    }
                }

                // The original value is kept so it can be written back after the toggled one. For
                // example, Data 0 writes 1 and then 0, and Data 5 writes 0 and then 5.
                var originalData = bitField.Data;
                // Any nonzero value counts as set, so the inverted write is always exactly 0 or 1.
                transaction.Data = originalData == 0 ? BigInteger.One : BigInteger.Zero;
                transaction.Command.Execute(null);

                transaction.Data = originalData;
                transaction.Command.Execute(null);
            }
            else
            {
                // We might be a GPIO parameter
                if (parameterViewModel?.Parameter is GpioParameter gpioParameter)
                {
                    // Without a device that has a WriteGpios sequence, nothing is written.
                    var device = parameterViewModel.ParentDevice ?? GetIDevice(element);
                    if (device != null && device.Sequences.TryGetSequence(DeviceSequenceId.WriteGpios, out var deviceSequenceTransaction))
                    {
                        var writeTransaction = TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();
                        writeTransaction.Context = device;
                        writeTransaction.Parameter = gpioParameter;

                        // Emulate a click - this doesn't trigger the INotifyChange...
                        writeTransaction.Data = !gpioParameter.Data;
                        // Each write is followed by the WriteGpios sequence, so the controller
                        // receives both states in order.
                        writeTransaction.Command.Execute(null);
                        deviceSequenceTransaction.Command.Execute(null);

                        // Data is read again here rather than cached. The second write restores
                        // the first state only if the first write changed gpioParameter.Data.
                        writeTransaction.Data = !gpioParameter.Data;
                        writeTransaction.Command.Execute(null);
                        deviceSequenceTransaction.Command.Execute(null);
                    }
                }
                else
                {
                    // We might be a VirtualParameter
                    if (parameterViewModel?.Parameter is VirtualParameter<bool> virtualParameter)
                    {
                        // We are a VirtualParameter, push back to the controller
                        var device = parameterViewModel.ParentDevice ?? GetIDevice(element);
                        // Without a device the click is ignored and no transaction is created.
                        if (device != null)
                        {
                            var transaction = TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();
                            transaction.Context = device;
                            transaction.Parameter = virtualParameter;

                            // Emulate a click - this doesn't trigger the INotifyChange...
                            transaction.Data = !virtualParameter.Data;
                            transaction.Command.Execute(null);

                            // As in the GPIO branch, the second value comes from the current Data
                            // and not from a saved copy.
                            transaction.Data = !virtualParameter.Data;
                            transaction.Command.Execute(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Display the file system selector if the button is clicked for a Path parameter.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        public void ShowFileSystemSelector(object sender, EventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // The picker serves either a string parameter view model or a configuration setting
            // view model. Any other DataContext returns early at the null check below.
            var parameterViewModel = element.DataContext as DeviceParameterViewModel<string>;
            var configurationSettingViewModel = element.DataContext as ConfigurationSettingViewModel;
            if (parameterViewModel == null && configurationSettingViewModel == null)
            {
                return;
            }

            // Value, widget and instructions are taken from the parameter view model when present,
            // and otherwise from the configuration setting.
            var value = parameterViewModel != null ? parameterViewModel.ParameterValue : configurationSettingViewModel.ParameterValue;

            // Support for a path
            var widget = parameterViewModel != null ? parameterViewModel.ParameterWidget : configurationSettingViewModel.ParameterWidget;
            // Only FolderSelect, FileSelect and AceZipSelect open a dialog. For any other widget,
            // value keeps its current text and is assigned back unchanged below.
            if (widget == Widgets.FolderSelect)
            {
                // Parameter view models get a generated title from the parameter name;
                // configuration settings supply their own instructions.
                var instructions = parameterViewModel != null ? "Select Folder for " + parameterViewModel.ParameterName : configurationSettingViewModel.ParameterInstructions;

                var fileDialogService = new WpfFileDialogService();
                var folderParameters = new FolderBrowserDialogParameters
                {
                    Title = instructions,
                    InitialDirectory =
                        string.IsNullOrEmpty(value)
                            ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                            : Path.GetDirectoryName(Environment.ExpandEnvironmentVariables(value)),
                    FilePath = value,
                    ShowNewFolderButton = false,
                    Description = instructions
                };
                // A cancelled dialog yields null, which leaves both view models untouched.
                value = fileDialogService.ShowFolderBrowserDialog(folderParameters)
                    ? folderParameters.FilePath
                    : null;
            } else if (widget == Widgets.FileSelect || widget == Widgets.AceZipSelect)
            {
                // The initial directory follows the same rule as for folders: an empty value
                // starts in the Personal folder, and otherwise environment variables are expanded
                // before the directory part is taken. For example, "%TEMP%\log.txt" opens in the
                // expanded TEMP folder.
                var instructions = parameterViewModel != null ? "Select File for " + parameterViewModel.ParameterName : configurationSettingViewModel.ParameterInstructions;

                // Support for a file		
                var borrowDialogService = new WpfFileDialogService();
                var fileParameters = new OpenFileDialogParameters
                {
                    Title = string.Format(instructions),
                    InitialDirectory =
                        string.IsNullOrEmpty(value)
                            ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                            : Path.GetDirectoryName(Environment.ExpandEnvironmentVariables(value)),
                    FilePath = value,
                    MultiSelect = false,
                };
                // Only the AceZip widget restricts the dialog with a filter entry; plain file
                // selection adds no filter here.
                if (widget == Widgets.AceZipSelect)
                {
                    fileParameters.FilterEntries.Add(FilterEntries.AceZip);
                }

                value = borrowDialogService.ShowOpenFileDialog(fileParameters)
                    ? fileParameters.FilePath
                    : null;
            }

            // If we have a value from the user then update the parameter binding value
            if (value != null && parameterViewModel != null)
            {
                // Setting the bound property pushes the chosen path back through the view model
                // instead of editing the control directly.
                parameterViewModel.ParameterValue = value;
            }

            if (value != null && configurationSettingViewModel != null)
            {
                configurationSettingViewModel.ParameterValue = value;
            }
        }

        /// <summary>
        /// The device comes from the nearest IObjectNodeView ancestor in the visual tree. Its node
        /// is used when it is itself an IDevice, and otherwise the first IDevice among the node's
        /// parents.
        /// </summary>
        private IDevice GetIDevice(FrameworkElement element)
        {
            var objectNodeView = element.VisualParent<IObjectNodeView>();
            var objectNode = objectNodeView?.ObjectNode;
            return objectNode as IDevice ?? objectNode.FirstParentOfType<IDevice>();
        }

        private void NumericUpDownUpClick(object sender, RoutedEventArgs e)
        {
            NumericUpDownIncrement(sender as FrameworkElement, 1);
        }

        private void NumericUpDownDownClick(object sender, RoutedEventArgs e)
        {
            NumericUpDownIncrement(sender as FrameworkElement, -1);
        }

        /// <summary>
        /// Handles <see cref="UIElement.PreviewKeyDownEvent"/> on implicit NumericUpDown grid.
        /// Up or Down buttons increment or decrement the input field.
        /// </summary>
        /// <param name="sender">Active NumericUpDown element.</param>
        /// <param name="e">Key event data.</param>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "Reviewed")]
        private void NumericUpDownPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys fall through untouched, and e.Handled is not set for Up or Down.
            if (e.Key == Key.Up)
            {
                NumericUpDownIncrement(sender as FrameworkElement, 1);
            }
            else if (e.Key == Key.Down)
            {
                NumericUpDownIncrement(sender as FrameworkElement, -1);
            }
        }

        /// <summary>
        /// The direction gives only the sign: zero or positive calls Increment and negative calls
        /// Decrement, so the size of each step is left to the view model.
        /// </summary>
        private void NumericUpDownIncrement(FrameworkElement element, int direction)
        {
            // 	Element should be non-null and Parent should be FrameworkElement and ViewModel should be an IIncrementable			  
            if (element != null
                && (VisualTreeHelper.GetParent(element) is FrameworkElement parent)
                && (element.DataContext is IIncrementable vm))
            {
                // The buttons and keys always pass +1 or -1, so zero never reaches this branch
                // from them.
                if (direction >= 0)
                { 
                    vm.Increment();
                }
                else
                { 
                    vm.Decrement();
                }
            }
        }

        /// <summary>
        /// Validation Converter Parameter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetConverterParameter(object sender, RoutedEventArgs e)
        {
            // This only applies to a TextBox whose DataContext is a DeviceParameterViewModel; any
            // other sender keeps its binding.
            if(!(sender is TextBox boundValue) || !(boundValue.DataContext is DeviceParameterViewModel vm))
            {
                return;
            }

            // WPF does not allow a binding to be changed once it is in use, so a clone is edited
            // and reapplied with SetBinding.
            var existing = boundValue.GetBindingExpression(TextBox.TextProperty)?.ParentBinding?.Clone();

            if (existing == null)
            {
                return;
            }

            // An override of either the prefix or the units switches to a
            // NumericConverterParameter carrying decimal places, prefix and units. When neither
            // override is set, only the decimal places are passed on.
            if (vm.ParameterPrefixOverride != null || vm.ParameterUnitsOverride != null)
            {
                var converterParameter = new NumericConverterParameter();
                // When the view model has no decimal places, the default of the new converter
                // parameter is kept.
                converterParameter.DecimalPlaces = vm.DecimalPlaces ?? converterParameter.DecimalPlaces;
                converterParameter.Prefix = vm.ParameterPrefix;
                converterParameter.Suffix = vm.ParameterUnits;
                existing.ConverterParameter = converterParameter;
                boundValue.SetBinding(TextBox.TextProperty, existing);
                return;
            }

            // The converter gets a plain int here, for example 3 for three decimal places. When
            // DecimalPlaces is also null, the original binding stays as it is.
            if (vm.DecimalPlaces != null)
            {
                existing.ConverterParameter = (int)vm.DecimalPlaces;
                boundValue.SetBinding(TextBox.TextProperty, existing);
            }
        }
    }
}
