/*
 * Models the AD5663R two-channel DAC as a write-only chip that sends one SPI transaction per
 * written register. The chip's DAC value list and command option parameter are handed to the
 * register controller, which reads the option on every write, places it in the command word and
 * may mirror register data into the DAC values. DacValues exposes the same list to the sequences,
 * so all of them update one shared list.
 */
namespace Chip.AD5663R {
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa.Classes;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Chips.Standard;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// This class specifies the DAC AD5663R.
    /// </summary>
    public sealed class AD5663RChip : WriteOnlyMemoryChip {
        /// <summary>
        /// Command option codes matching the drop-down values below; the controller shifts the
        /// chosen one into bit 19 and up of each command.
        /// </summary>
        public const int UpdateAll = 0x02;
        public const int UpdateDAC = 0x03;

        /// <summary>
        /// Index 0 is DAC A and index 1 DAC B; the controller indexes it by register address, so
        /// this order must hold.
        /// </summary>
        private List<VirtualParameter<int>> dacValues = new List<VirtualParameter<int>>();

        public AD5663RChip() {
            InitDacValues();
            var cmdOptionValidator = new VirtualEnumerationValidator<int>(new[] {
                new EnumerationElement<int>("Write to Input Register", 0),
                new EnumerationElement<int>("Write to Input Register n, Update All", 0x02),
                new EnumerationElement<int>("Write to and Update DAC Channel n", 0x03),
            });
            // Default 0 writes the input register only, and in that mode the controller updates no
            // DAC value.
            var cmdOptionParameter = new VirtualParameter<int>("Command Option", "cmdoption", 0, cmdOptionValidator, Widgets.Enumeration); // show as drop-down list
            this.InternalParameters.Add(cmdOptionParameter);
            this.MemoryMap.InitializeRegisterController(new AD5663_RegisterController(this.dacValues, cmdOptionParameter));
        }
        public List<VirtualParameter<int>> DacValues {
            get { return this.dacValues; }
        }

        private void InitDacValues() {
            var dacValueA = new VirtualParameter<int>("DAC A", "DAC_A", 0, new VirtualRangeValidator<int>(0, 65535), Widgets.Hexadecimal);
            var dacValueB = new VirtualParameter<int>("DAC B", "DAC_B", 0, new VirtualRangeValidator<int>(0, 65535), Widgets.Hexadecimal);

            this.dacValues.Add(dacValueA);
            this.InternalParameters.Add(dacValueA);
            this.dacValues.Add(dacValueB);
            this.InternalParameters.Add(dacValueB);
        }
    }

    internal class AD5663_RegisterController : RaldarenSpiRegisterController {
        private List<VirtualParameter<int>> dacValues;
        private VirtualParameter<int> updateMode;

        public AD5663_RegisterController(List<VirtualParameter<int>> dacValues, VirtualParameter<int> updateMode) : base(5, 19) {
            this.dacValues = dacValues;
            this.updateMode = updateMode;
        }

        public override void WriteRegisters(params IRegister[] registers) {
            this.CheckHandler();
            foreach (var reg in registers) {
                // Addresses 0 and 1 pass unchanged; higher ones shift left by three, so address 2
                // becomes 16.
                var regAddress = reg.Address > 1 ? reg.Address << 3 : reg.Address;
                if (this.updateMode.Data == AD5663RChip.UpdateDAC) {
                    if (regAddress <= 1) {
                        this.dacValues[regAddress].Data = (int)reg.Data;
                    }
                }
                else if (this.updateMode.Data == AD5663RChip.UpdateAll) {
                    // Update-all refreshes both DAC values from the DAC_INPUT_A and DAC_INPUT_B
                    // registers, searched by name across every map of the chip two levels up the
                    // parent chain.
                    var chip = this.Parent.Parent as StandardMemoryChip;
                    var registersEnumerated = new List<IRegister>();
                    foreach (var map in chip.MemoryMap.RegisterMaps) {
                        registersEnumerated.AddRange(map.Registers);
                    }
                    var daca = registersEnumerated.Where(p => p.Name.Equals("DAC_INPUT_A")).FirstOrDefault();
                    var dacb = registersEnumerated.Where(p => p.Name.Equals("DAC_INPUT_B")).FirstOrDefault();
                    this.dacValues[0].Data = (int)daca.Data;
                    this.dacValues[1].Data = (int)dacb.Data;
                }
                // Example: option 3, address 1, data 0x1234 gives 0x180000 | 0x10000 | 0x1234 =
                // 0x191234.
                var cmd = (uint)((BigInteger)((this.updateMode.Data << 19) | (regAddress << 16)) | reg.Data);
                // Bytes come out in machine byte order, least significant first on little-endian
                // hosts.
                var data = System.BitConverter.GetBytes(cmd);
                this.SpiWriter.TryConfigure<ISpiWriteReadHandler>(spi => spi.HalfDuplex = false, spi => spi.BitsPerReadWord = 24, spi => spi.WriteBytes = data, spi => spi.WriteWordCount = 1);
                // Each register gets its own transaction, sent in the order passed.
                TransactionManager.ExecuteTransaction(this.SpiWriter);
            }
        }

    }
}
