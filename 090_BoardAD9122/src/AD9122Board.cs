/*
 * Connects an AD9122 evaluation board to the framework's chip, transaction and setup-wizard
 * services. The extension methods read and write chip registers through four transactions that are
 * created once and reused, so each call first sets every field it needs on the shared object, then
 * executes it and calls TryThrow. The wizard controller collects all step parameters in
 * Initialize, then reacts to each edit in ParameterDataChanged. It recomputes the dependent clock
 * values and decides which PLL fields can be edited. ExecuteWizardAction copies the final values
 * into the "Setup" sequence and runs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using System.Numerics;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using Board.AD9122.Sequence;
using DortaTor.Csa.UI.Services;

namespace Board.AD9122
{
    /// <summary>
    /// Adds no behaviour of its own; construction goes straight to BoardBase with the given chip
    /// factory.
    /// </summary>
    public class AD9122Board : BoardBase
    {
        public AD9122Board(IChipFactory chipFactory) : base(chipFactory)
        {
        }
    }

    public static class AD9122Extensions
    {
        /// <summary>
        /// These four transactions are built once by the static constructor, and every call of the
        /// matching extension method reuses the same instance. Each call therefore overwrites
        /// Context, Address and Data before it executes.
        /// </summary>
        private static RawWriteRegisterTransaction writer;
        private static RawReadRegisterTransaction reader;
        private static ReadRegisterTransaction updateReader;
        private static ReadRegisterMapTransaction mapReader;

        static AD9122Extensions()
        {
            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            updateReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            mapReader = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
        }

        /// <summary>
        /// Points the shared writer at this chip and register, executes it, and checks the outcome
        /// with TryThrow before returning.
        /// </summary>
        public static void WriteAddress(this StandardMemoryChip chip, ushort address, ulong data)
        {
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        /// <summary>
        /// The raw result is cast to ushort, which keeps only the low 16 bits; for example, a
        /// Result of 0x10042 comes back as 0x0042.
        /// </summary>
        public static ushort ReadAddress(this StandardMemoryChip chip, ushort address)
        {
            reader.Context = chip;
            reader.Address = address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            return (ushort)reader.Result;
        }

        /// <summary>
        /// Reads through the non-raw ReadRegisterTransaction and returns nothing. Unlike
        /// ReadAddress, the value read is left to that transaction's own handling.
        /// </summary>
        public static void Update(this StandardMemoryChip chip, ushort address)
        {

            updateReader.Context = chip;
            updateReader.Address = address;
            TransactionManager.ExecuteTransaction(updateReader);
            updateReader.TryThrow();
        }

        public static void ReadAllRegisters(this StandardMemoryChip chip)
        {
            mapReader.Context = chip;
            // Selects the register map by the name "All" before executing the map read.
            mapReader.MapName = "All";
            TransactionManager.ExecuteTransaction(mapReader);
            mapReader.TryThrow();
        }
    }

    public class InitializationWizardController : IWizardController
    {        
        private static readonly int[] INTERPOLATION = { 1, 2, 4, 8 };
        /// <summary>
        /// Filled by Initialize. Every other method looks parameters up here by id, so Initialize
        /// must run before any of them.
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;

        public void Initialize(WizardViewModel wizard)
        {
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            // PLL-related fields start disabled whatever PLL_enable's initial value is. They are
            // enabled again only when PLL_enable changes and configPLLSession sees it set.
            wizardParameters.GetDeviceParameterViewModel<int>("N0").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<int>("N1").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<Byte>("Manual_VCO_Band").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<bool>("PLLMod").ParameterIsEnabled = false;
        }
        public void Dispose(WizardViewModel wizard)
        {
        }

        /// <summary>
        /// The checks are independent ifs, so one edit can run several recalculations in this
        /// order. An FDac edit first updates DataRate and DCIFreq, then FAD9516In (which reads the
        /// new DCIFreq), and, with the PLL on, RefClk and FVco.
        /// </summary>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            if (parameter.Id == "FDac" || parameter.Id == "Interp" || parameter.Id == "Data_Bus_Width")
            {
                calDataRateAndDciRate();
            }
            if (parameter.Id == "PLL_enable")
            {
                configPLLSession();
                calRefClkAndVCOFrequency();
                enableVCOBandSel();
            }
            if (parameter.Id == "FDac" || parameter.Id == "RefClk" || parameter.Id == "DCIFreq")
            {
                calcAD9516In();

            }
            if (parameter.Id == "PLLMod")
            {
                enableVCOBandSel();
            }
            bool pllEnable = wizardParameters.GetDeviceParameterViewModel<bool>("PLL_enable").ParameterValue;
            // The non-short-circuit & evaluates both sides, which for bools gives the same result
            // as &&. The PLL clocks are recomputed only while PLL_enable is true.
            if ((parameter.Id == "N0" || parameter.Id == "N1" || parameter.Id == "FDac") & pllEnable)
            {
                calRefClkAndVCOFrequency();
            }
        }

        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            DeviceSequenceTransaction sequence;
            // If there is no "Setup" sequence, or it is not an AD9122BoardSetupSequence, nothing
            // is executed and false is returned.
            if (wizard.Device.Sequences.TryGetSequence("Setup", out sequence) && sequence is AD9122BoardSetupSequence s)
            {
                s.Context = wizard.Device;

                // All values are read from the view models at the moment the action runs. Derived
                // fields therefore carry whatever the last change handlers computed.
                s.RefClk = wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterValue;
                s.Fad9516 = wizardParameters.GetDeviceParameterViewModel<decimal>("FAD9516In").ParameterValue;
                s.Fdac = wizardParameters.GetDeviceParameterViewModel<decimal>("FDac").ParameterValue;

                s.DivN1 = wizardParameters.GetDeviceParameterViewModel<int>("N1").ParameterValue;
                s.DivN0 = wizardParameters.GetDeviceParameterViewModel<int>("N0").ParameterValue;

                s.FData = wizardParameters.GetDeviceParameterViewModel<decimal>("DataRate").ParameterValue;
                s.FDci = wizardParameters.GetDeviceParameterViewModel<decimal>("DCIFreq").ParameterValue;

                s.PllEnable = wizardParameters.GetDeviceParameterViewModel<bool>("PLL_enable").ParameterValue;
                s.PllMode = wizardParameters.GetDeviceParameterViewModel<bool>("PLLMod").ParameterValue;

                s.VcoBand = wizardParameters.GetDeviceParameterViewModel<byte>("Manual_VCO_Band").ParameterValue;

                s.Interp = wizardParameters.GetDeviceParameterViewModel<int>("Interp").ParameterValue;
                s.DataFmt = wizardParameters.GetDeviceParameterViewModel<int>("Binary_data_format").ParameterValue;
                s.DataBusWidth = wizardParameters.GetDeviceParameterViewModel<int>("Data_Bus_Width").ParameterValue;

                // The using block disposes the WaitCursor even when TryThrow raises an exception.
                // In that case the exception leaves the method before return true.
                using (new WaitCursor())
                {
                    s.Command.Execute(null);
                    s.TryThrow();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets FAD9516In to the highest relevant frequency, and RefClk counts only when the PLL is
        /// on. For example, RefClk 250, DCIFreq 600 and FDac 1000 give 1000 either way, while
        /// RefClk 1200 with the PLL on gives 1200.
        /// </summary>
        private void calcAD9516In()
        {
            decimal RefClk = wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterValue;
            decimal DciRate = wizardParameters.GetDeviceParameterViewModel<decimal>("DCIFreq").ParameterValue;
            decimal dataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("FDac").ParameterValue;
            bool pllEnable = wizardParameters.GetDeviceParameterViewModel<bool>("PLL_enable").ParameterValue;

            if (pllEnable)
            {
                wizardParameters.GetDeviceParameterViewModel<decimal>("FAD9516In").ParameterValue = Math.Max(RefClk, Math.Max(DciRate, dataRate));
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<decimal>("FAD9516In").ParameterValue = Math.Max(DciRate, dataRate);
            }

        }

        /// <summary>
        /// DataRate = FDac / Interp and DCIFreq = DataRate * 2^Data_Bus_Width. For example, FDac
        /// 1000, Interp 4 and width 1 give DataRate 250 and DCIFreq 500. An Interp of 0 makes the
        /// decimal division throw DivideByZeroException.
        /// </summary>
        private void calDataRateAndDciRate()
        {
            decimal dataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("FDac").ParameterValue;
            int dataBusWidth = wizardParameters.GetDeviceParameterViewModel<int>("Data_Bus_Width").ParameterValue;
            int interpolation = wizardParameters.GetDeviceParameterViewModel<int>("Interp").ParameterValue;

            decimal fData = dataRate / interpolation;
            decimal fDci = fData * (decimal)Math.Pow(2, dataBusWidth);

            wizardParameters.GetDeviceParameterViewModel<decimal>("DataRate").ParameterValue = fData;
            wizardParameters.GetDeviceParameterViewModel<decimal>("DCIFreq").ParameterValue = fDci;
        }

        /// <summary>
        /// Mirrors PLL_enable onto the editable state of N0, N1, RefClk and PLLMod. Manual_VCO_Band
        /// is handled separately by enableVCOBandSel, which also needs PLLMod.
        /// </summary>
        private void configPLLSession()
        {
            bool pllEnable = wizardParameters.GetDeviceParameterViewModel<bool>("PLL_enable").ParameterValue;
            if (pllEnable)
            {
                wizardParameters.GetDeviceParameterViewModel<int>("N0").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<int>("N1").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<bool>("PLLMod").ParameterIsEnabled = true;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<int>("N0").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<int>("N1").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<bool>("PLLMod").ParameterIsEnabled = false;
            }
        }

        private void calRefClkAndVCOFrequency()
        {
            decimal dataRate = wizardParameters.GetDeviceParameterViewModel<decimal>("FDac").ParameterValue;
            int divN0 = wizardParameters.GetDeviceParameterViewModel<int>("N0").ParameterValue;
            int divN1 = wizardParameters.GetDeviceParameterViewModel<int>("N1").ParameterValue;

            // Only the local copy is clamped to 2, so the PLL multiple is at most 4; the N0
            // parameter itself keeps its value.
            if (divN0 > 2)
            {
                divN0 = 2;
            }

            // RefClk = FDac / 2^(N1+1) and FVco = FDac * 2^N0. For example, FDac 1000, N1 = 1 and
            // N0 = 3 (clamped to 2) give RefClk 250 and FVco 4000.
            int divN02 = (int)Math.Pow(2, divN1 + 1);
            int pllMultiple;
            pllMultiple = (int)Math.Pow(2, divN0);
            decimal refClk = dataRate / divN02;
            decimal vcoFreq = dataRate * pllMultiple;
            wizardParameters.GetDeviceParameterViewModel<decimal>("RefClk").ParameterValue = refClk;
            // RefClk is written both to its view model and to the underlying parameter's Data,
            // unlike FVco, which only updates the view model.
            wizardParameters.GetDeviceParameter<decimal>("RefClk").Data = refClk;
            wizardParameters.GetDeviceParameterViewModel<decimal>("FVco").ParameterValue = vcoFreq;
        }
        private void enableVCOBandSel()
        {
            bool pllManual = wizardParameters.GetDeviceParameterViewModel<bool>("PLLMod").ParameterValue;
            bool pllEnable = wizardParameters.GetDeviceParameterViewModel<bool>("PLL_enable").ParameterValue;
            // The manual VCO band is editable only when both the manual-mode flag and the PLL are
            // on; otherwise it is disabled.
            if (pllManual & pllEnable)
            {
                wizardParameters.GetDeviceParameterViewModel<byte>("Manual_VCO_Band").ParameterIsEnabled = true;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<byte>("Manual_VCO_Band").ParameterIsEnabled = false;
            }
        }
    }
}
