/*
 * Defines a memory-mapped chip whose register access runs through the controller passed to the
 * base constructor. InitializeParameters adds user-facing virtual parameters (clock frequency, a
 * derived PLL2 VCO frequency, a reference doubler and two selection values) and ties them to
 * register-field parameters from the memory map through converter bindings. The VCO frequency is
 * computed one way only, from the clock and several divider fields. A separate sequence class
 * performs a soft reset on register 0: it reads the register, writes a fixed value and writes the
 * saved value back, reusing lazily created transactions held in static fields. The remaining
 * classes cache one ResourceManager and one synchronized settings instance.
 */
using System.Collections.Generic;

using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Classes;
using System;

namespace Chip.AD9528
{
    public sealed class AD9528Chip : StandardMemoryChip
    {
        /// <summary>
        /// The ids for the clock, VCO, input reference select, doubler and sysref select name the
        /// virtual parameters created in InitializeParameters; the bindings and GetData calls use
        /// these same strings to find those values again.
        /// </summary>
        private const string ClockFreqId = "clockFreq";

        private const string Pll2VcoFreqId = "pll2VcoFreq";

        private const string InputPllRefSelectId = "inputPllRefSelect";

        /// <summary>
        /// These ids are looked up in MemoryMap.Parameters, so each must match an id defined by the
        /// chip's memory map, and the converter lambdas pass the same strings to GetData.
        /// </summary>
        private const string InputPllRefSelModeId = "inputpll_ref_sel_mode";

        private const string InputPllRefPinSelId = "inputpll_ref_pin_sel";

        private const string OutputPllRefDoublerId = "outputpll_ref_doubler";

        private const string OutputPllRDividerId = "outputpll_r_divider";

        private const string OutputPllReplicaDividerId = "outputpll_replica_divider";

        private const string OutputPllRFDividerId = "outputpll_rf_divider";

        private const string OutputPllEnRefFreqDoublerId = "outputpll_en_ref_freq_doubler";

        private const string OutputPllDoublerRDivPathId = "outputpll_doubler_rdiv_path";

        private const string SysRefSelectId = "sysref_select";

        private const string SysrefSourceSelectionId = "sysref_source_selection";

        public AD9528Chip()
            : base(
                new RaldarenSpiExtendedRegisterController(
                    16, 
                    8, 
                    true, 
                    false, 
                    16))
        {
        }

        /// <summary>
        /// Initializes the chip parameters and their bindings.
        /// </summary>
        protected override void InitializeParameters()
        {
            // Accepted range is 10 MHz to 250 MHz in hertz, with a default of 122.88 MHz; it is
            // the base factor of the VCO product computed in the first binding.
            var clockFrequency = new VirtualParameter<decimal>(
                name: "Clock Frequency",
                uniqueId: ClockFreqId,
                defaultData: 122880000M,
                validator: new VirtualRangeValidator<decimal>(10000000M, 250000000M, Prefixes.None, Units.Hz),
                widget: Widgets.FrequencyTextBox);

            // Only the first binding writes this value, and its reverse converter is empty, so an
            // edit to this parameter is not passed back to the clock or divider parameters; the
            // validator accepts any non-negative decimal.
            var pll2VcoFrequency = new VirtualParameter<decimal>(
                name: "PLL2 VCO Frequency",
                uniqueId: Pll2VcoFreqId,
                defaultData: 3600000000,
                validator: new VirtualRangeValidator<decimal>(0, decimal.MaxValue, Prefixes.None, Units.Hz),
                widget: Widgets.FrequencyTextBox);

            var inputPllRefSelect = new VirtualParameter<int>(
                name: "Input PLL Reference Select",
                uniqueId: InputPllRefSelectId,
                defaultData: 0,
                validator: new VirtualEnumerationValidator<int>(
                    new List
                        <EnumerationElement<int>>
                        {
                            new EnumerationElement<int>("Automatic",0),
                            new EnumerationElement<int>("Manual (reg)",1),
                            new EnumerationElement<int>("Manual (pin)",2)
                        }),
                widget: Widgets.ToggleButton);

            // Holds 1 or 2; the doubler binding maps it to and from the enable bit, and the VCO
            // formula multiplies by it before dividing by the R divider.
            var outputPllRefDoubler = new VirtualParameter<decimal>(
                name: "Output PLL Reference Doubler",
                uniqueId: OutputPllRefDoublerId,
                defaultData: 1,
                validator: new VirtualRangeValidator<decimal>(1, 2, Prefixes.None, Units.None),
                widget: Widgets.NumericUpDown);

            // The selection values 0, 1 and 2 are not stored as they are; the sysref binding maps
            // them to and from the memory-map field with a shifted numbering.
            var sysRefSelect = new VirtualParameter<int>(
                name: "System Reference Source Selection  ",
                uniqueId: SysRefSelectId,
                defaultData: 0,
                validator: new VirtualEnumerationValidator<int>(
                    new List
                        <EnumerationElement<int>>
                        {
                            new EnumerationElement<int>("Internal",0),
                            new EnumerationElement<int>("External",1),
                            new EnumerationElement<int>("External Resampled",2)
                        }),
                widget: Widgets.ToggleButton);

            // Register-field parameters are taken from the memory map by id; the divider, path and
            // doubler-enable fields feed the VCO calculation and the doubler binding, and the
            // sysref field is the other end of the sysref binding.
            var inputPllRefSelMode = this.MemoryMap.Parameters[InputPllRefSelModeId];
            var inputPllRefPinSel = this.MemoryMap.Parameters[InputPllRefPinSelId];
            var outputPllRDivider = this.MemoryMap.Parameters[OutputPllRDividerId];
            var outputPllReplicaDivider = this.MemoryMap.Parameters[OutputPllReplicaDividerId];
            var outputPllRFDivider = this.MemoryMap.Parameters[OutputPllRFDividerId];
            var outputPllEnRefFreqDoubler = this.MemoryMap.Parameters[OutputPllEnRefFreqDoublerId];
            var outputPllDoublerRDivPath = this.MemoryMap.Parameters[OutputPllDoublerRDivPathId];
            var sysrefSourceSelection = this.MemoryMap.Parameters[SysrefSourceSelectionId];

            // The virtual parameters are added to the chip here, before the bindings below refer
            // to them.
            this.InternalParameters.Add(clockFrequency);
            this.InternalParameters.Add(pll2VcoFrequency);
            this.InternalParameters.Add(outputPllRefDoubler);
            this.InternalParameters.Add(inputPllRefSelect);
            this.InternalParameters.Add(sysRefSelect);

            #region Parameter Bindings

            // When the clock, doubler or divider values change, update the PLL2 VCO frequency
            this.InternalParameterBindings.CreateBinding(
                pll2VcoFrequency,
                new[]
                {
                    clockFrequency,
                    outputPllDoublerRDivPath,
                    outputPllRefDoubler,
                    outputPllRDivider,
                    outputPllReplicaDivider,
                    outputPllRFDivider
                },
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // The path selector decides whether the doubler and R divider take part:
                        // only a value of 1 brings them in, and any other value leaves the
                        // reference frequency unscaled.
                        int pll2RDV = provider.GetData<int>(OutputPllDoublerRDivPathId);

                        var clockFreq = provider.GetData<decimal>(clockFrequency.UniqueId);
                        var refDouble = provider.GetData<decimal>(outputPllRefDoubler.UniqueId);
                        // The R and replica dividers are read as double and cast so the product
                        // stays in decimal; the RF divider is read as int and promoted by the
                        // multiplication.
                        var rDiv = (decimal)provider.GetData<double>(OutputPllRDividerId);
                        var replicaDiv = (decimal)provider.GetData<double>(OutputPllReplicaDividerId);
                        var rfDiv = provider.GetData<int>(OutputPllRFDividerId);

                        // Math.Max keeps the divisor at least 1, so an R divider of 0 divides by 1
                        // instead of throwing. Example: path 1, doubler 2, R divider 4 gives 2 / 4
                        // = 0.5; with clock 122,880,000, replica divider 10 and RF divider 3 the
                        // product is 122,880,000 × 0.5 × 10 × 3 = 1,843,200,000.
                        var rDividerScalar = pll2RDV == 1 ? refDouble / Math.Max(rDiv, 1) : 1;
                        var pll2VcoFreq = clockFreq * rDividerScalar * replicaDiv * rfDiv;

                        // Only the forward direction does work; the empty second lambda means
                        // nothing flows from the VCO frequency back to its inputs.
                        consumer.SetData(pll2VcoFrequency.UniqueId, pll2VcoFreq);
                    },
                    (provider, consumer) =>
                    { }));

            // This links the doubler value to the register's enable bit in both directions.
            this.InternalParameterBindings.CreateBinding(
                outputPllRefDoubler,
                outputPllEnRefFreqDoubler,
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // A set bit gives a doubler of 2 and a clear bit gives 1, written as
                        // decimal to match the virtual parameter's type.
                        var dataToWrite = provider.GetFirst<bool>() ? 2 : 1;
                        consumer.SetFirst<decimal>(dataToWrite);
                    },
                    (provider, consumer) =>
                    {
                        // Only exactly 2 sets the bit; 1, or any other value, clears it.
                        var dataToWrite = provider.GetFirst<decimal>() == 2;
                        consumer.SetFirst<bool>(dataToWrite);
                    }));

            //sysref_source_selection
            this.InternalParameterBindings.CreateBinding(
                 sysRefSelect,
                sysrefSourceSelection,
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // The first converter maps 0 to 1, 1 to 2 and any other value to 0; the
                        // second inverts this (1 to 0, 2 to 1, else 2), so each of the three
                        // values survives a round trip, for example 2 to 0 and back to 2.
                        var dataToWrite = provider.GetFirst<int>();
                        switch (dataToWrite)
                        {
                            case 0: consumer.SetFirst(1);
                                return;
                            case 1: consumer.SetFirst(2);
                                return;
                            default: consumer.SetFirst(0);
                                return;
                        }
                    },
                    (provider, consumer) =>
                    {
                        var dataToWrite = provider.GetFirst<int>();
                        switch (dataToWrite)
                        {
                            case 1: consumer.SetFirst(0);
                                return;
                            case 2: consumer.SetFirst(1);
                                return;
                            default: consumer.SetFirst(2);
                                return;
                        }
                    }));

            // It is called once all three bindings are registered, so the refresh covers each of
            // them.
            this.InternalParameterBindings.RefreshBindings();
            #endregion
        }
    }

}
namespace Chip.AD9528.Sequences
{
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;

    using System.Linq;

    using System;

    /// <summary>
    /// Represents a SPI soft reset
    /// </summary>
    /// <remarks>
    /// This sequence performs a SPI soft reset by writing the reset bits to register 0 and then restoring its original value.
    /// </remarks>
    [ContextName("SpiSoftReset")]
    public class SpiSoftReset : DeviceSequenceTransaction
    {
        /// <summary>
        /// The register writer
        /// </summary>
        private static WriteRegisterTransaction regWriter;

        /// <summary>
        /// The register reader
        /// </summary>
        private static ReadRegisterTransaction regReader;

        /// <summary>
        /// The raw register reader
        /// </summary>
        private static RawReadRegisterTransaction rawReader;

        /// <summary>
        /// Executes the sequence.
        /// </summary>
        protected override void DoInvoke()
        {
            // The register object at address 0 is both the buffer for the read and the carrier for
            // both writes.
            var register = GetRegister(((IMemoryMapDevice)this.Context).MemoryMap, 0);
            // The raw read must come before the overwrite so that Data holds the device's current
            // value when it is saved on the next line.
            RawReadRegister(this.Context, register);
            var originalData = register.Data;
            // The fixed value replaces the whole register content before the first write.
            register.SetData(BitOperation.None, 0x81);
            WriteRegister(this.Context, register);
            // Writing the saved value back returns register 0 to its state from before the reset
            // write.
            register.SetData(BitOperation.None, originalData);
            WriteRegister(this.Context, register);
        }

        /// <summary>
        /// Write the registers using the sprcified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="registers">The registers.</param>
        private static void WriteRegisters(
            IObjectNode context,
            IEnumerable<IRegister> registers)
        {
            // The writer is created on the first call and then reused by every later call and
            // every instance because the field is static; Context and the target register are
            // reassigned each time before execution.
            if (regWriter == null)
            {
                regWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            regWriter.Context = context;

            // Registers are written one transaction at a time in enumeration order, with TryThrow
            // checked after each one before the next register; an empty sequence executes nothing.
            foreach (var r in registers)
            {
                regWriter.RegisterToWrite = r;
                TransactionManager.ExecuteTransaction(regWriter);
                regWriter.TryThrow();
            }
        }

        /// <summary>
        /// Read the registers using the sprcified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="registers">The registers.</param>
        private static void ReadRegisters(
            IObjectNode context,
            IEnumerable<IRegister> registers)
        {
            // It uses the same lazy, shared-instance pattern as the writer, but with a separate
            // read transaction.
            if (regReader == null)
            {
                regReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            }

            regReader.Context = context;

            foreach (var r in registers)
            {
                regReader.RegisterToRead = r;
                TransactionManager.ExecuteTransaction(regReader);
                regReader.TryThrow();
            }
        }

        /// <summary>
        /// Read the register using the sprcified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="register">The register.</param>
        private static void RawReadRegister(
            IObjectNode context,
            IRegister register)
        {
            // The raw read transaction has its own static instance, separate from the ordinary
            // reader, and is the read that DoInvoke uses.
            if (rawReader == null)
            {
                rawReader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            }

            rawReader.Context = context;
            rawReader.RegisterToRead = register;
            TransactionManager.ExecuteTransaction(rawReader);
            rawReader.TryThrow();
        }

        private static void ReadRegister(
            IObjectNode context,
            IRegister register)
        {
            if (regReader == null)
            {
                regReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            }

            regReader.Context = context;
            regReader.RegisterToRead = register;
            TransactionManager.ExecuteTransaction(regReader);
            regReader.TryThrow();
        }



        /// <summary>
        /// Write the register using the sprcified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="register">The register.</param>
        private static void WriteRegister(
            IObjectNode context,
            IRegister register)
        {
            if (regWriter == null)
            {
                regWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            regWriter.Context = context;
            regWriter.RegisterToWrite = register;
            TransactionManager.ExecuteTransaction(regWriter);
            regWriter.TryThrow();
        }


        /// <summary>
        /// Write the register using the sprcified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="Address">The register address.</param>
        /// <param name="Data">The data to write.</param>
        private static void WriteRegister(
            IObjectNode context,
            int Address, System.Numerics.BigInteger Data )
        {
            // This shares the writer instance with the other write methods, so all writes in this
            // class go through one transaction object.
            if (regWriter == null)
            {
                regWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            // The cast requires the context to be an IMemoryMapDevice, otherwise it throws
            // InvalidCastException; the register is found by address and its whole value is
            // replaced before the write.
            var register = GetRegister(((IMemoryMapDevice)context).MemoryMap, Address);
            register.SetData(BitOperation.None, Data);

            regWriter.Context = context;
            regWriter.RegisterToWrite = register;
            TransactionManager.ExecuteTransaction(regWriter);
            regWriter.TryThrow();
        }


        /// <summary>
        /// Gets the first or default register with the specified address.
        /// </summary>
        /// <param name="memoryMap">The memory map.</param>
        /// <param name="Address">The address.</param>
        /// <returns>The register.</returns>
        public static IRegister GetRegister(IMemoryMap memoryMap, int Address)
        {
            // It searches the registers under the map, passing true to GetRegistersWithinElement,
            // and returns the first one whose address matches, or null when none does.
            return memoryMap.GetRegistersWithinElement(true).FirstOrDefault(r => r.Address == Address);
        }
    }

}
namespace Chip.AD9528.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is built on first access for the embedded resource set named after
                // this class and its namespace, and the cached instance is returned afterwards.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Chip.AD9528.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentCulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // This value is null until it is set.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}


namespace Chip.AD9528.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// One instance is created when the type initializes, wrapped by
        /// ApplicationSettingsBase.Synchronized, and Default returns that same wrapped instance on
        /// every access.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
