using System;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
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
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.Resources.Themes.Vista
{
    /// <summary>
    /// Interaction logic for VistaDeviceParameterStyles.xaml
    /// </summary>
    public partial class VistaDeviceParameterStyles
    {
        /// <summary>
        /// Handles when the button is clicked to toggle the associated bitfield.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonClick(object sender, EventArgs e)
        {
            // The sender may not be a FrameworkElement or may carry another DataContext; then
            // every branch below falls through and the click does nothing.
            var element = sender as FrameworkElement;
            var dpvm = element?.DataContext as DeviceParameterViewModel;
            if (dpvm?.Parameter is IBitField field)
            {
                // Create a bitfield write transaction
                WriteBitfieldTransaction transaction = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
                transaction.Context = dpvm.ParentDevice;
                transaction.BitfieldToWrite = field;

                // If no context in the deviceparametervm, try and find a device there
                if (transaction.Context == null)
                {
                    var device = GetIDevice(element);
                    if (device != null)
                    {
                        transaction.Context = device;
                    }
                }

                // Toggle the data
                BigInteger preValues = field.Data;
                // Any nonzero field value writes 0 and a zero value writes 1, so a multi-bit field
                // holding 5 is driven to 0, not to its bitwise complement.
                transaction.Data = (BigInteger) (preValues == 0 ? 1 : 0);
                // The first execute drives the opposite value to the device, so the second write
                // below always produces a visible change on the bitfield.
                transaction.Command.Execute(null);

                // Set the data back to the original
                // NOTE: DO NOT MERELY SWITCH BACK, DO NOT TOGGLE
                transaction.Data = preValues;
                transaction.Command.Execute(null);
                return;
            }

            var gpioParameter = dpvm?.Parameter as GpioParameter;
            if (gpioParameter != null)
            {
                var device = dpvm.ParentDevice;
                if (device == null)
                {
                    device = GetIDevice(element);
                }

                if (device == null)
                {
                    return;
                }
                // Without a ShowPins sequence the GPIO is left untouched; the pin is only pulsed
                // when its state can be refreshed after each write.
                if (device.Sequences.TryGetSequence(DeviceSequenceId.ShowPins, out DeviceSequenceTransaction showPinsSequence))
                {
                    var setGpioTransaction = TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();
                    setGpioTransaction.Context = device;
                    setGpioTransaction.Parameter = gpioParameter;
                    setGpioTransaction.Data = !gpioParameter.Data;

                    setGpioTransaction.Command.Execute(null);
                    // Running ShowPins after each write refreshes the shown pin state; dropping
                    // either run leaves the display one step behind the device.
                    showPinsSequence.Command.Execute(null);

                    // This reads gpioParameter.Data after the first write, so it restores the
                    // original only if the transaction updated the parameter's Data.
                    setGpioTransaction.Data = !gpioParameter.Data;
                    setGpioTransaction.Command.Execute(null);
                    showPinsSequence.Command.Execute(null);
                }
                return;
            }

            var virtualParameter = dpvm?.Parameter as VirtualParameter<bool>;
            if (virtualParameter != null)
            {
                var device = dpvm.ParentDevice;
                if (device == null)
                {
                    device = GetIDevice(element);
                }

                if (device == null)
                {
                    return;
                }
                var setVirtualParameterTransaction = TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();
                setVirtualParameterTransaction.Context = device;
                setVirtualParameterTransaction.Parameter = virtualParameter;
                setVirtualParameterTransaction.Data = !virtualParameter.Data;

                setVirtualParameterTransaction.Command.Execute(null);

                // As with the GPIO case, the inverse is taken from the current Data, so this
                // depends on the first execute having changed virtualParameter.Data.
                setVirtualParameterTransaction.Data = !virtualParameter.Data;
                setVirtualParameterTransaction.Command.Execute(null);

                return;
            }
        }

        /// <summary>
        /// Shows the file system selector dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public void ShowFileSystemSelector(object sender, EventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // Two DataContext shapes are accepted; a device parameter takes precedence over a
            // configuration setting in every choice below.
            var dpvm = element.DataContext as DeviceParameterViewModel<string>;
            var config = element.DataContext as ConfigurationSettingViewModel;
            if (dpvm == null && config == null)
            {
                return;
            }

            var value = dpvm != null ? dpvm.ParameterValue : config.ParameterValue;
            var widget = dpvm != null ? dpvm.ParameterWidget : config.ParameterWidget;
            if (widget == Csa.UI.Widgets.FolderSelect)
            {
                var title = dpvm != null ? "Select Folder for " + dpvm.ParameterName : config.ParameterInstructions;

                var service = new WpfFileDialogService();
                var parameters = new FolderBrowserDialogParameters
                {
                    Title = title,
                    InitialDirectory = string.IsNullOrEmpty(value) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : System.IO.Path.GetDirectoryName(Environment.ExpandEnvironmentVariables(value)), 
                    FilePath = value,
                    ShowNewFolderButton = false,
                    Description = title
                };
                // A cancelled dialog yields null, and the null checks at the end keep the stored
                // value unchanged.
                value = service.ShowFolderBrowserDialog(parameters) ? parameters.FilePath : null;
            }
            else if (widget == Csa.UI.Widgets.FileSelection || widget == Csa.UI.Widgets.AceZipSelect)
            {
                var instructions = dpvm != null ? "Select File for " + dpvm.ParameterName : config.ParameterInstructions;

                var service = new WpfFileDialogService();
                var parameters = new OpenFileDialogParameters
                {
                    Title = string.Format(instructions),
                    InitialDirectory = string.IsNullOrEmpty(value) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : System.IO.Path.GetDirectoryName(Environment.ExpandEnvironmentVariables(value)),
                    FilePath = value,
                    MultiSelect = false,
                };

                if (widget == Csa.UI.Widgets.AceZipSelect)
                {
                    // Only AceSelection restricts the picker to the AceZip filter; plain
                    // FileSelection shows all files.
                    parameters.FilterEntries.Add(FilterEntries.AceZip);
                }
                value = service.ShowOpenFileDialog(parameters) ? parameters.FilePath : null;
            }

            if (value != null && dpvm != null)
            {
                dpvm.ParameterValue = value;
            }
            if (value != null && config != null)
            {
                config.ParameterValue = value;
            }
        }

        /// <summary>
        /// Finds the device from the enclosing object node view: either the node itself or its
        /// nearest IDevice ancestor. objectNode is dereferenced without a null check when no
        /// hosting view is found.
        /// </summary>
        private IDevice GetIDevice(FrameworkElement element)
        {
            var hostingView = element.VisualParent<IObjectNodeView>();
            var objectNode =  hostingView?.ObjectNode;
            var device = objectNode as IDevice;
            return device ?? objectNode.FirstParentOfType<IDevice>();
        }

        /// <summary>
        /// Handles the <see cref="E:NumericUpDownUpClick" /> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void NumericUpDownUpClick(object sender, RoutedEventArgs e)
        {
            NumericUpDownIncrement(sender as FrameworkElement, 1);
        }

        /// <summary>
        /// Handles the <see cref="E:NumericUpDownDownClick" /> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void NumericUpDownDownClick(object sender, RoutedEventArgs e)
        {
            NumericUpDownIncrement(sender as FrameworkElement, -1);
        }

        /// <summary>
        /// Handles the <see cref="E:NumericUpDownPreviewKeyDown" /> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void NumericUpDownPreviewKeyDown(object sender, KeyEventArgs e)
        {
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
        /// Numeric up down increment.
        /// </summary>
        /// <param name="element">The caller.</param>
        /// <param name="direction">The direction to increment.</param>
        private void NumericUpDownIncrement(FrameworkElement element, int direction)
        {
            if (element == null)
            {
                return;
            }

            var variable = element.DataContext as IIncrementable;

            // The step only happens when the element has a FrameworkElement visual parent and a
            // DataContext implementing IIncrementable.
            if (VisualTreeHelper.GetParent(element) is FrameworkElement grid && variable != null)
            {
                // Zero counts as an increment; only negative directions decrement.
                if (direction >= 0)
                {
                    variable.Increment();
                }
                else
                {
                    variable.Decrement();
                }
            }
        }

        /// <summary>
        /// Targeted TextBoxes will have their binding converters' parameters updated with the InputUnit
        /// and OutputUnit values found for their DataContext.  There is no need to do this for DeviceParameterViewModels
        /// that use real parameter types, but when we use string parameters to give feedback we still need to support
        /// the unit conversions involved.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void SetConverterParameter(object sender, RoutedEventArgs e)
        {
            // sender should be a TextBox with a DataContext of
            // a DeviceParameterViewModel
            var tb = sender as TextBox;
            var dpvm = tb?.DataContext as DeviceParameterViewModel;
            if (dpvm == null)
            {
                return;
            }

            // Clone the binding that resides here.  We need a TwoWay conversion, but
            // if this is OneWay mode then the TextBox won't update CSA when we 
            // change focus.
            var binding = tb.GetBindingExpression(TextBox.TextProperty)?.ParentBinding?.Clone();
            if (binding == null)
            {
                return;
            }

            // If there is an override to apply, we need to make a full 
            // NumericConverterParameter
            if (dpvm.ParameterPrefixOverride != null || dpvm.ParameterUnitsOverride != null)
            {
                // With a prefix or units override, the converter needs the full prefix, suffix and
                // optional decimal places instead of a bare number.
                var ncp = new NumericConverterParameter
                {
                    Prefix = dpvm.ParameterPrefix,
                    Suffix = dpvm.ParameterUnits
                };
                if (dpvm.DecimalPlaces.HasValue)
                {
                    ncp.DecimalPlaces = dpvm.DecimalPlaces.Value;
                }

                binding.ConverterParameter = ncp;
                tb.SetBinding(TextBox.TextProperty, binding);
                return;
            }

            // Otherwise, our ConverterParameter will need to be just the #decimal places.
            if (dpvm.DecimalPlaces != null)
            {
                binding.ConverterParameter = dpvm.DecimalPlaces.Value;
                tb.SetBinding(TextBox.TextProperty, binding);
            }
        }
    }
}
