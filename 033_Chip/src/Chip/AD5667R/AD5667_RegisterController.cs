/*
 * Sends register writes for the two-channel DAC over I2C and keeps the chip's DAC A and DAC B
 * parameters in step with what is written. For each register, WriteRegisters packs the Command
 * Option value, an address and the data into a 32-bit word, orders its bytes, and sends three of
 * them in one I2C transaction. Before sending, the option decides what happens to the DAC
 * parameters. A direct DAC update copies the written value into the matching channel. An
 * update-all command copies both input register values from the parent chip's memory map.
 */
using System;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;




namespace Chip.AD5667R
{
    public class AD5667_RegisterController : DynamicI2CRegisterController
    {
        List<VirtualParameter<int>> dacValues;
        VirtualParameter<int> updateMode;


        protected ProtocolHandler I2CWriter { get; set; }

        public AD5667_RegisterController(bool isWriteOnly, int AddressWidth, bool MsbFirst, List<VirtualParameter<int>> dacValues, VirtualParameter<int> updateMode)
            : base(true, AddressWidth, MsbFirst)
        {
            this.dacValues = dacValues;
            this.updateMode = updateMode;
        }


        public override void WriteRegisters(params IRegister[] registers)
        {
            // A null or empty call returns before CheckHandler runs, so nothing is sent.
            if (registers == null || registers.Length <= 0)
            {
                return;
            }

            CheckHandler();
            foreach (var r in registers)
            {
                // Addresses 0 and 1 pass through unchanged. Larger addresses are shifted left by
                // three, so 2 becomes 16.
                int address = r.Address > 1 ? r.Address << 3 : r.Address;


                if (updateMode.Data == AD5667RChip.UpdateDAC)
                {
                    // Only addresses 0 and 1 match a channel index, so any other address leaves
                    // the DAC parameters unchanged in this mode.
                    if (address <= 0x1)
                    {
                        dacValues[address].Data = (int)r.Data;
                    }
                }
                else if (updateMode.Data == AD5667RChip.UpdateAll)
                {
                    StandardMemoryChip parent = Parent.Parent as StandardMemoryChip;
                    List<IRegister> registerCollection = new List<IRegister>();

                    foreach (var reg in parent.MemoryMap.RegisterMaps)
                    {
                        registerCollection.AddRange(reg.Registers);
                    }

                    var regdacInputA = registerCollection.Where(p => p.Name.Equals("DAC_INPUT_A")).FirstOrDefault();
                    var regdacInputB = registerCollection.Where(p => p.Name.Equals("DAC_INPUT_B")).FirstOrDefault();

                    dacValues[0].Data = (int)regdacInputA.Data;
                    dacValues[1].Data = (int)regdacInputB.Data;

                }

                // The mode goes from bit 27 up, the address from bit 24 and the data from bit 8.
                // For example, mode 3, address 0 and data 0x1234 give 0x18123400. On a
                // little-endian host the reversal gives the bytes 18 12 34 00, and a WriteCount of
                // 3 sends only 18 12 34.
                byte[] data = BitConverter.GetBytes((UInt32)((updateMode.Data << 27 | address << 24) | r.Data << 8));

                if (MsbFirst)
                {
                    Array.Reverse(data);
                }

                // The handler is looked up and configured again for each register, so every
                // register goes out as its own transaction.
                I2CWriter = Parent.LookupHandler(StandardHandlerId.I2CWriteRead);
                I2CWriter.TryConfigure<II2CWriteReadHandler>(new Action<II2CWriteReadHandler>[]
                {
                                i2C => i2C.SlaveAddress = 0x0C,
                                i2C => i2C.Bus = 0,
                                i2C => i2C.WriteBytes = data,
                                i2C => i2C.WriteCount = 3,
                                i2C => i2C.ReadCount = 0
                            });


                TransactionManager.ExecuteTransaction(I2CWriter);
                I2CWriter.TryThrow();
            }
        }

    }
}
