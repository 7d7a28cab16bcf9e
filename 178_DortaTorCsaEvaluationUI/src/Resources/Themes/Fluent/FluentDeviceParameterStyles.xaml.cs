/*
 * Code-behind for a WPF resource dictionary whose templates route button clicks, key presses and
 * load events to these handlers. Button handlers resolve the device from the view model's parent
 * node, or by walking up the visual tree through GetIDevice, and then create transactions from
 * TransactionManager.TransactionBroker or run named device sequences. Failures in the transaction
 * button are shown on the button itself through UiAttachedProperties. The browse handler opens
 * folder or file dialogs and writes the chosen path back to whichever view model is the
 * DataContext. Numeric up/down input is forwarded to an IIncrementable DataContext.
 * SetConverterParameter rebinds a Text property so that its converter receives decimal places, an
 * SI prefix and units.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.UI.Extensions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Resources.Themes.Fluent
{
    /// <summary>
    /// Interaction logic for FluentDeviceParameterStyles.xaml
    /// </summary>
    public partial class FluentDeviceParameterStyles : ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FluentDeviceParameterStyles"/> class.
        /// </summary>
        public FluentDeviceParameterStyles()
        {
        }

        /// <summary>
        /// Widgets that never receive the prefix/units NumericConverterParameter in
        /// SetConverterParameter. Membership is tested by IsSuffixSupported, so a widget missing
        /// from this list is treated as supporting suffixes.
        /// </summary>
        private static readonly Widgets[] SuffixesNotSupported =
        {
            Widgets.AudioOutputIndicator,
            Widgets.AudioVolumeIndicator,
            Widgets.BitField,
            Widgets.Button,
            Widgets.Checkbox,
            Widgets.ComboBox,
            Widgets.Default,
            Widgets.Dropdown,
            Widgets.HexViewer,
            Widgets.InteractiveHexViewer,
            Widgets.Label,
            Widgets.LabeledButton,
            Widgets.LabeledTextbox,
            Widgets.Lockable,
            Widgets.Password,
            Widgets.Text,
            Widgets.TextBlock,
            Widgets.Textbox,
            Widgets.ToggleButton
        };

        /// <summary>
        /// Handles the <see cref="System.Windows.Controls.Button.Click"/> event of the <see cref="System.Windows.Controls.Button"/> named <c>PART_ParameterButton</c> in
        /// the <see cref="ControlTemplate"/> named <c>ParameterRuntimeDefaultTemplate</c>.
        /// </summary>
        /// <param name="sender">The source of the event, which expected to be a <see cref="System.Windows.Controls.Button"/>.</param>
        /// <param name="e">Unused event arguments.</param>
        public void ButtonClick(Object sender, EventArgs e)
        {
            // If the sender is not a FrameworkElement, paramVm ends up null and none of the three
            // branches runs, so the click does nothing.
            FrameworkElement button = sender as FrameworkElement;

            DeviceParameterViewModel paramVm = button?.DataContext as DeviceParameterViewModel;
            // The parameter kinds are tried in a fixed order: bitfield, then GPIO, then virtual
            // bool. Each branch returns, so a parameter matching several of them only takes the
            // first.
            IBitField bf = paramVm?.Parameter as IBitField;
            if (bf != null)
            {
                WriteBitfieldTransaction bfTxn = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
                // The context starts as the view model's parent node and is replaced by the device
                // found in the visual tree only when that parent is null.
                bfTxn.Context = paramVm.ParentNode;
                bfTxn.BitfieldToWrite = bf;

                // HACK: Need to set to negate then back to original to
                // 1. to prevent constraint warnings
                // 2. to avoid unintended device parameter validation
                if (bfTxn.Context == null)
                {
                    IDevice device = GetIDevice(button);
                    if (device != null)
                    {
                        bfTxn.Context = device;
                    }
                }

                // The value is captured before the first write so the second write can restore it.
                // For example, Data 0 writes 1 then 0, and Data 5 writes 0 then 5, so the device
                // sees a pulse and ends on its starting value.
                BigInteger originalData = bf.Data;
                bfTxn.Data = originalData == 0 ? 1 : 0;
                bfTxn.Command.Execute(null);
                bfTxn.Data = originalData;
                bfTxn.Command.Execute(null);
                return;
            }
            GpioParameter gpio = paramVm?.Parameter as GpioParameter;
            if (gpio != null)
            {
                // The parent node is used if it is a device; otherwise the nearest device is
                // searched up the visual tree.
                IDevice device = paramVm.ParentNode as IDevice ?? GetIDevice(button);
                // Without a GpioToggle sequence on the device nothing is written, and the branch
                // still returns.
                if (device != null && device.Sequences
                                            .TryGetSequence(DeviceSequenceId.GpioToggle, out DeviceSequenceTransaction txn))
                {
                    SetBoolParameterTransaction setGpioTxn =
                        TransactionManager
                            .TransactionBroker
                            .Create<SetBoolParameterTransaction>();
                    setGpioTxn.Context = device;
                    setGpioTxn.Parameter = gpio;

                    // The GPIO value is inverted, written, and then the toggle sequence runs.
                    setGpioTxn.Data = !gpio.Data;
                    setGpioTxn.Command.Execute(null);
                    txn.Command.Execute(null);

                    // gpio.Data is read again here rather than cached, so restoring the original
                    // level depends on the first write having updated gpio.Data. The sequence then
                    // runs a second time.
                    setGpioTxn.Data = !gpio.Data;
                    setGpioTxn.Command.Execute(null);
                    txn.Command.Execute(null);
                }

                return;
            }

            IVirtualParameter<bool> virtParam = paramVm?.Parameter as IVirtualParameter<bool>;
            if (virtParam != null)
            {
                IDevice device = paramVm.ParentNode as IDevice ?? GetIDevice(button);
                if (device != null)
                {
                    SetBoolParameterTransaction txn =
                        TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();
                    txn.Context = device;
                    txn.Parameter = virtParam;
                    // Same pulse as the GPIO case but with no sequence: the inverted value is
                    // written, then Data is read and inverted again for the second write.
                    txn.Data = !virtParam.Data;
                    txn.Command.Execute(null);
                    txn.Data = !virtParam.Data;
                    txn.Command.Execute(null);
                }

                return;
            }
        }

        /// <summary>
        /// Handles the <see cref="System.Windows.Controls.Button.Click"/> event of the <see cref="System.Windows.Controls.Button"/> named <c>SetParameter</c> in
        /// the <see cref="ControlTemplate"/> named <c>TransactionButtonControlTemplate</c>.
        /// </summary>
        /// <param name="sender">The source of the event, which expected to be a <see cref="System.Windows.Controls.Button"/>.</param>
        /// <param name="e">Unused event arguments.</param>
        public void ExecuteTransactionButtonClick(Object sender, EventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;

            // Only a DeviceParameterViewModel DataContext is handled; any other context makes the
            // click a no-op.
            if (button?.DataContext is DeviceParameterViewModel vm)
            {
                IDevice device = vm?.ParentNode as IDevice ?? GetIDevice(button);

                // Error state is stored in attached properties on the button so its template can
                // show the tooltip; the button stays in error until a later successful run clears
                // it.
                if (device == null)
                {
                    TraceLogger.WriteLine("A device could not be found, the transaction couldn't be resolved without a device.");
                    UiAttachedProperties.SetErrorTooltip(button, "Device could not be resolved!");
                    UiAttachedProperties.SetIsError(button, true);
                    return;
                }

                string parameterName = vm.Parameter.Name;

                // The parameter's value is the name of the device sequence to run, not a display
                // label.
                string transactionName = vm.Parameter.Data.ToString();
                Type dataType = vm.Parameter.DataType;

                // The TransactionButton widget accepts only string parameters; any other data type
                // is reported on the button and nothing is executed.
                if (dataType != typeof(string))
                {
                    TraceLogger.WriteLine(
                        $"The type of the parameter {parameterName} found in device {device.Name} is invalid. The type {dataType} was found, but the TransactionButton widget requires the parameter type to be string.");
                    UiAttachedProperties.SetErrorTooltip(button, "Parameter must be of type string!");
                    UiAttachedProperties.SetIsError(button, true);
                    return;
                }

                if (device != null)
                {
                    if (device.Sequences
                              .TryGetSequence(transactionName,
                                   out DeviceSequenceTransaction txn))
                    {
                        // Failure is detected afterwards through HasException on the sequence
                        // transaction.
                        TransactionManager.ExecuteTransaction(txn);

                        if (txn.HasException)
                        {
                            TraceLogger.WriteLine(
                                "An error occurred executing command button transaction " +
                                transactionName + " for device " +
                                device.Name + ".");
                            UiAttachedProperties.SetErrorTooltip(button, "Exception occurred during transaction execution!");
                            UiAttachedProperties.SetIsError(button, true);
                            return;
                        }

                        //because exceptions don't clear upon success... 
                        if (UiAttachedProperties.GetIsError(button))
                        {
                            // Clearing happens only when an error is currently set, so a success
                            // following a failure resets both the tooltip and the flag.
                            UiAttachedProperties.SetErrorTooltip(button, String.Empty);
                            UiAttachedProperties.SetIsError(button, false);
                        }
                    }
                    else
                    {
                        // The sequence name stored in the parameter did not match any sequence
                        // registered on the resolved device.
                        TraceLogger.WriteLine(
                            "Could not find transaction with context name " +
                            transactionName + " in the current device " +
                            device.Name +
                            ". It may not have been registered in the container!");
                        UiAttachedProperties.SetErrorTooltip(button, "Transaction could not be resolved from the current device!");

                        UiAttachedProperties.SetIsError(button, true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="System.Windows.Controls.Button.Click"/> event of the <see cref="System.Windows.Controls.Button"/> named <c>PART_BrowseButton</c> in
        /// the <see cref="ControlTemplate"/> named <c>FileBrowserTemplate</c>.
        /// </summary>
        /// <param name="sender">The source of the event, which expected to be a <see cref="System.Windows.Controls.Button"/>.</param>
        /// <param name="e">Unused event arguments.</param>
        public void ShowFileSystemSelector(Object sender, EventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;
            if (button == null)
            {
                return;
            }

            // The DataContext may be a string device parameter view model or a configuration
            // setting view model. If it is neither, the method returns; otherwise exactly one of
            // the two is non-null and supplies the value, widget, instructions and validator.
            DeviceParameterViewModel<string> viewModel = button.DataContext as DeviceParameterViewModel<string>;
            ConfigurationSettingViewModel settingsItem = button.DataContext as ConfigurationSettingViewModel;
            if (viewModel == null && settingsItem == null)
            {
                return;
            }

            string currentValue = viewModel != null ? viewModel.ParameterValue : settingsItem.ParameterValue;
            // For widgets other than FolderSelect, FileSelect and AceZipSelect, no dialog opens
            // and the unchanged current value is written straight back.
            Widgets widget = viewModel != null ? viewModel.ParameterWidget : settingsItem.ParameterWidget;

            if (widget == Widgets.FolderSelect)
            {
                string instructionsText = viewModel != null
                    ? "Select Folder for " + viewModel.ParameterName
                    : settingsItem.ParameterInstructions;

                WpfFileDialogService dialogService = new WpfFileDialogService();

                // An empty value starts in the user's Personal folder. Otherwise environment
                // variables are expanded and the directory part is taken, so a folder value of
                // C:\data\out starts the browser in C:\data.
                FolderBrowserDialogParameters p = new FolderBrowserDialogParameters
                {
                    Title = instructionsText,
                    InitialDirectory = string.IsNullOrEmpty(currentValue)
                        ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                        : Path.GetDirectoryName(Environment.ExpandEnvironmentVariables(currentValue)),
                    FilePath = currentValue,
                    ShowNewFolderButton = false,
                    Description = instructionsText
                };

                // A cancelled dialog yields null, which the checks at the end treat as "leave the
                // value alone".
                currentValue = dialogService.ShowFolderBrowserDialog(p) ? p.FilePath : null;
            }
            else if (widget == Widgets.FileSelect || widget == Widgets.AceZipSelect)
            {
                string instructionsText = viewModel != null
                    ? "Select File for " + viewModel.ParameterName
                    : settingsItem.ParameterInstructions;

                WpfFileDialogService dialogService = new WpfFileDialogService();

                // For a file value such as C:\data\out\log.txt the dialog starts in C:\data\out;
                // only a single file may be picked.
                OpenFileDialogParameters openParams = new OpenFileDialogParameters
                {
                    Title = instructionsText,
                    InitialDirectory = string.IsNullOrEmpty(currentValue)
                        ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                        : Path.GetDirectoryName(Environment.ExpandEnvironmentVariables(currentValue)),
                    FilePath = currentValue,
                    MultiSelect = false
                };

                // AceZip selection always uses the fixed AceZip filter. Other file selections copy
                // filter entries from the validator, and only when that validator is a
                // FilePathValidator.
                if (widget == Widgets.AceZipSelect)
                {
                    openParams.FilterEntries.Add(FilterEntries.AceZip);
                }
                else
                {
                    ValidationViewModel validated = (viewModel != null ? viewModel.Validator : settingsItem.Validator);
                    validated.Validator?.RunIfType<FilePathValidator>(v =>
                         v.FilterEntries?.ForEach(openParams.FilterEntries.Add)); // add filter file entries
                }

                currentValue = dialogService.ShowOpenFileDialog(openParams) ? openParams.FilePath : null;
            }

            //If no folder picked, don't update anything
            if (currentValue != null && viewModel != null)
            {
                viewModel.ParameterValue = currentValue;
            }

            if (currentValue != null && settingsItem != null)
            {
                // Exactly one of the two view models is non-null here, so at most one of these
                // assignments runs.
                settingsItem.ParameterValue = currentValue;
            }
        }

        /// <summary>
        /// Returns true when the widget is absent from SuffixesNotSupported, using a linear scan of
        /// the array.
        /// </summary>
        private static bool IsSuffixSupported(Widgets widget)
        {
            return !SuffixesNotSupported.Any(w => w == widget);
        }

        /// <summary>
        /// Finds the nearest ancestor view that implements IObjectNodeView. Its node is returned if
        /// it is itself a device; otherwise the closest device among that node's parents is
        /// returned.
        /// </summary>
        private IDevice GetIDevice(FrameworkElement element)
        {
            IObjectNode objectNode = element.VisualParent<IObjectNodeView>()?.ObjectNode;
            return (objectNode as IDevice) ?? objectNode.FirstParentOfType<IDevice>();
        }

        /// <summary>
        /// Up button of a numeric up/down template; steps the value by one increment.
        /// </summary>
        private void NumericUpDownUpClick(Object sender, RoutedEventArgs e)
        {
            NumericUpDownIncrement(sender as FrameworkElement, 1);
        }

        /// <summary>
        /// Down button of a numeric up/down template; steps the value back by one decrement.
        /// </summary>
        private void NumericUpDownDownClick(Object sender, RoutedEventArgs e)
        {
            NumericUpDownIncrement(sender as FrameworkElement, -1);
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "Reviewed")]
        private void NumericUpDownPreviewKeyDown(Object sender, KeyEventArgs e)
        {
            // Only the Up and Down arrow keys act, and the event is not marked handled, so other
            // handlers still receive the key.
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
        /// Only the sign of direction matters: zero or positive increments, negative decrements.
        /// Nothing happens unless the element has a visual parent and an IIncrementable
        /// DataContext.
        /// </summary>
        private void NumericUpDownIncrement(FrameworkElement element, Int32 direction)
        {
            if (element != null)
            {
                IIncrementable numController = element.DataContext as IIncrementable;
                FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
                if (parent != null && numController != null)
                {
                    if (direction >= 0)
                    {
                        numController.Increment();
                    }
                    else
                    {
                        numController.Decrement();
                    }
                }
            }
        }

        /// <summary>
        /// Attached to TextBox and TextBlock loading. Any other sender falls back to
        /// TextBox.TextProperty, which simply finds no binding if the element has none.
        /// </summary>
        private void SetConverterParameter(Object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            DependencyProperty textProperty = sender is TextBox
                ? TextBox.TextProperty
                : sender is TextBlock
                    ? TextBlock.TextProperty
                    : TextBox.TextProperty;

            DeviceParameterViewModel paramVm = element?.DataContext as DeviceParameterViewModel;
            if (paramVm == null)
            {
                return;
            }

            // WPF bindings cannot be modified once in use, so the existing binding is cloned,
            // given a converter parameter and reapplied with SetBinding, replacing the original.
            Binding originalBinding = element.GetBindingExpression(textProperty)?.ParentBinding?.Clone();
            if (originalBinding == null)
            {
                return;
            }

            // The suffix path needs a widget that supports suffixes and a non-empty prefix or
            // non-empty units; otherwise control falls through to the plain decimal-places case.
            if (IsSuffixSupported(paramVm.ParameterWidget))
            {
                if ((!string.IsNullOrEmpty(paramVm.ParameterPrefix)) ||
                    (!string.IsNullOrEmpty(paramVm.ParameterUnits)))
                {
                    // On internal or development installs, a prefix override on a widget whose
                    // attributes disallow specified unit prefixes adds an error message to the
                    // view model's validation. The override widget, if set, takes precedence over
                    // the normal widget for this check.
                    if (RuntimeEnvironment.RunningInternalInstall || RuntimeEnvironment.RunningDevelopmentInstall)
                    {
                        if (paramVm.ParameterPrefixOverride != null)
                        {
                            if (!(paramVm.ParameterWidgetOverride ??
                                    paramVm.ParameterWidget)
                                 .GetAttributes().AllowsSpecifiedUnitPrefixes)
                            {
                                paramVm.Validation.AddMessage(
                                    paramVm,
                                    nameof(DeviceParameterViewModel.ParameterPrefixOverride),
                                    ValidationMessageType.Error,
                                    ValidationMessageCode.WidgetSuffixesNotSupported,
                                    "INTERNAL ONLY: The Prefix override for " + paramVm.ParameterName +
                                        " is not supported by this Widget and will be ignored.");
                            }
                        }
                    }

                    // DecimalPlaces defaults to 2 when unset. The prefix comes from the
                    // validator's ValuePrefix, falling back to Prefixes.None when the validator or
                    // its prefix is null. For example, null decimal places with units "V" gives
                    // two decimals and a "V" suffix.
                    NumericConverterParameter numericConverterParameter = new NumericConverterParameter
                    {
                        DecimalPlaces = paramVm.DecimalPlaces ?? 2,
                        Prefix = (paramVm.Validator?.ValuePrefix ?? Prefixes.None).SiPrefix(),
                        Suffix = paramVm.ParameterUnits
                    };

                    originalBinding.ConverterParameter = numericConverterParameter;
                    element.SetBinding(textProperty, originalBinding);
                    // Returning here keeps the decimal-places-only binding below from overwriting
                    // the numeric converter parameter.
                    return;
                }
            }

            // Without units or prefix, only a plain integer decimal-places value is passed to the
            // converter. If DecimalPlaces is also unset, the original binding is left untouched.
            if (paramVm.DecimalPlaces.HasValue)
            {
                originalBinding.ConverterParameter = paramVm.DecimalPlaces.Value;
                element.SetBinding(textProperty, originalBinding);
            }
        }
    }
}
