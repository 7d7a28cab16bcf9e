/*
 * Gives an IIO capture chip direct register access through four virtual parameters: an address, a
 * value, and read and write buttons, all shown as one wizard step. The constructor creates the
 * parameters through the supplied VirtualParameterSupport, looks them up on the chip's parameter
 * collection and subscribes to the two buttons. Pressing Read fetches the register at the address
 * into the value parameter, and pressing Write sends the value to that address. Both actions go
 * through the chip's register protocol handlers, executed by TransactionManager. Both throw
 * NotSupportedException when the chip lacks the handler.
 */
using System;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.PluginSupport;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using Hardware.IIOSupport;
using Hardware.IIOSupport.Protocol;
using Support.IIO.Chips;

namespace Support.IIO.Controllers
{
    public class IIORegisterDebugger
    {
        /// <summary>
        /// These names are used both to create the parameters and to look them up on the chip.
        /// </summary>
        private static readonly string DebugReadActionParameterName = "DebugRegisterReadAction";
        private static readonly string DebugWriteActionParameterName = "DebugRegisterWriteAction";
        private static readonly string DebugRegisterAddressParameterName = "DebugRegisterAddress";
        private static readonly string DebugRegisterValueParameterName = "DebugRegisterValue";

        IIOCaptureChip chip;
        VirtualParameterSupport parameterSupport;

        public VirtualParameter<int> DebugRegisterAddressParameter { get; private set; }
        public VirtualParameter<int> DebugRegisterValueParameter { get; private set; }
        public VirtualParameter<bool> DebugReadActionParameter { get; private set; }
        public VirtualParameter<bool> DebugWriteActionParameter { get; private set; }
        /// <summary>
        /// True once the value parameter has been found on the chip.
        /// </summary>
        public bool IsInitialized => DebugRegisterValueParameter != null;

        public IIORegisterDebugger(IIOCaptureChip chip, VirtualParameterSupport parameterSupport)
        {
            this.chip = chip;
            this.parameterSupport = parameterSupport;
            // On a new instance the properties are still null, so the parameters are created and
            // the handlers attached here.
            if (!IsInitialized)
            {
                CreateDebugVirtualParameters();
                // DataChanged fires on every change, including a button going back to false. The
                // handlers act only when the data is true.
                DebugReadActionParameter.DataChanged += HandleReadRegisterAction;
                DebugWriteActionParameter.DataChanged += HandleWriteRegisterAction;
            }
        }

        public WizardStep CreateWizardStep()
        {
            // Labels come from NameOverride. The two buttons hide their labels, so only the button
            // text shows.
            return new WizardStep("Direct Register Access", default(StepExpandedPreference), string.Empty,
                                                            new WizardStepParameter(DebugRegisterAddressParameter, WizardParameterContext.GeneralDevice) { NameOverride = "Address" },
                                                            new WizardStepParameter(DebugRegisterValueParameter, WizardParameterContext.GeneralDevice) { NameOverride = "Value" },
                                                            new WizardStepParameter(DebugReadActionParameter, WizardParameterContext.GeneralDevice) { NameOverride = "Read Register", ShowParameterLabel = false },
                                                            new WizardStepParameter(DebugWriteActionParameter, WizardParameterContext.GeneralDevice) { NameOverride = "Write Register", ShowParameterLabel = false });
        }

        public uint ReadRegister(uint address)
        {
            if (chip.TryLookupHandler(SupportedIIOHandlers.ReadRegister, out ProtocolHandler readRegisterHandler))
            {
                // The handler is set to this chip's device and the requested address before the
                // transaction runs.
                readRegisterHandler.TryConfigure<ReadRegisterHandler>(h => h.Device = chip.DeviceInfo,
                                                                      h => h.RegisterAddress = address);

                TransactionManager.ExecuteTransaction(readRegisterHandler);
                // After the transaction, the register contents come back as the handler's result.
                readRegisterHandler.TryGetResult(out uint value);
                return value;
            }
            throw new NotSupportedException($"Protocol Handler not supported for device {chip.Name}: ReadRegisterHandler");
        }

        public void WriteRegister(uint address, uint value)
        {
            if (chip.TryLookupHandler(SupportedIIOHandlers.WriteRegister, out ProtocolHandler writeRegisterHandler))
            {
                // Device, address and value are all set before the write transaction runs.
                writeRegisterHandler.TryConfigure<WriteRegisterHandler>(h => h.Device = chip.DeviceInfo,
                                                                        h => h.RegisterAddress = address,
                                                                        h => h.WriteValue = value);

                TransactionManager.ExecuteTransaction(writeRegisterHandler);
                return;
            }
            throw new NotSupportedException($"Protocol Handler not supported for device {chip.Name}: WriteRegisterHandler");
        }

        private void HandleWriteRegisterAction(object sender, DeviceDataChangedEventArgs e)
        {
            if (DebugWriteActionParameter.Data)
            {
                // The int parameters are cast to uint. In an unchecked context, an address of -1
                // becomes 0xFFFFFFFF.
                WriteRegister((uint)DebugRegisterAddressParameter.Data, (uint)DebugRegisterValueParameter.Data);
            }
        }

        private void HandleReadRegisterAction(object sender, DeviceDataChangedEventArgs e)
        {
            if (DebugReadActionParameter.Data)
            {
                uint value = ReadRegister((uint)DebugRegisterAddressParameter.Data);
                // The read value is stored at Output level so the value box shows it.
                // Convert.ToInt32 throws OverflowException for register values above int.MaxValue,
                // for example 0x80000000.
                DebugRegisterValueParameter.SetData(DeviceDataLevel.Output, Convert.ToInt32(value));
            }
        }

        /// <summary>
        /// The lookups below find the parameters by the names used here, so creation must come
        /// first.
        /// </summary>
        private void CreateDebugVirtualParameters()
        {
            parameterSupport.CreateIntegerParameter(DebugRegisterAddressParameterName, 0, Widgets.HexTextBox);
            parameterSupport.CreateIntegerParameter(DebugRegisterValueParameterName, 0, Widgets.HexTextBox);
            parameterSupport.CreateBooleanParameter(DebugWriteActionParameterName, false, Widgets.Button);
            parameterSupport.CreateBooleanParameter(DebugReadActionParameterName, false, Widgets.Button);

            DebugRegisterAddressParameter = chip.Parameters.FindVirtualParameter<int>(DebugRegisterAddressParameterName, true);
            DebugRegisterValueParameter = chip.Parameters.FindVirtualParameter<int>(DebugRegisterValueParameterName, true);
            DebugWriteActionParameter = chip.Parameters.FindVirtualParameter<bool>(DebugWriteActionParameterName, true);
            DebugReadActionParameter = chip.Parameters.FindVirtualParameter<bool>(DebugReadActionParameterName, true);
        }
    }
}
