/*
 * Writes the chip's register map for each input pair while keeping the pair selection and clock
 * divider in step. DoInvoke resolves the selection and divider parameters and the registers at
 * addresses 9, 10 and 264 from the context's memory map. WriteBothPairs then selects each pair in
 * turn, writes the pair register (and the divider if it changed) and, for pairs the caller had
 * enabled, runs DiffSettings when needed and writes the rest of the map. Finally the caller's
 * selection is restored and written.
 */
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Interfaces;

namespace Chip.AD6684.Sequences
{
    [ContextName("ApplySettings")]
    public sealed class AD6684ApplySettingsSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Static, so every instance shares one lazily created transaction; Context is set again
        /// before each use.
        /// </summary>
        private static WriteRegisterTransaction singleWriter;
        private static WriteRegisterMapTransaction allWriter;
        /// <summary>
        /// Loop bound for WriteBothPairs, set to 2 on every DoInvoke.
        /// </summary>
        private int maxPairValue;

        private IDeviceParameter<int> clkDiv;
        /// <summary>
        /// Compared with clkdiv_ratio; when the two differ, this value is copied into clkdiv_ratio
        /// and the divider register is written.
        /// </summary>
        private IDeviceParameter<int> clkDivBuffer;

        private IDeviceParameter<int> pairABSelection;
        private IDeviceParameter<int> pairCDSelection;

        private IRegister pairReg;
        private IRegister clkDivReg;
        private IRegister scratchPad;

        private IDevice chip;
        private IMemoryMap memoryMap;

        protected override void DoInvoke()
        {
            maxPairValue = 2;

            chip = this.Context as IDevice;
            var memorymaptarget = chip as IMemoryMapDevice;
            // Stops before any register is touched when the context has no memory map.
            ExceptionHelpers.AssertParameterNotNull(memorymaptarget, "Context", "Invalid Context, Cannot find Memory Map Device");
            memoryMap = memorymaptarget.MemoryMap;

            if (!memoryMap.RegisterMaps.Any())
            {
                throw new InvalidOperationException("Can't find a register map in the AD6684 context");
            }

            //get all registers from the context
            var registers = memoryMap.RegisterMaps.SelectMany(regmap => regmap.Registers);

            clkDiv = (IDeviceParameter<int>)memoryMap.Parameters["clkdiv_ratio"];
            clkDivBuffer = (IDeviceParameter<int>)chip.Parameters["virtual-parameter-ClkDivBuffer"];
            pairABSelection = (IDeviceParameter<int>)memoryMap.Parameters["spi_ab_cmd_en"];
            pairCDSelection = (IDeviceParameter<int>)memoryMap.Parameters["spi_cd_cmd_en"];

            //scratch_pad register
            scratchPad = registers.Where(reg => reg.Address == 10).First();

            // First() throws if the map holds no register at this address.
            pairReg = registers.Where(reg => reg.Address == 9).First();
            clkDivReg = registers.Where(reg => reg.Address == 264).First();

            // IsDirty on either selection is read before WriteBothPairs changes their data, and it
            // decides whether DiffSettings runs.
            bool needsDiff = pairABSelection.IsDirty || pairCDSelection.IsDirty;
            // Captured because the loop overwrites both selections; AB=1, CD=0 means only pass 0
            // writes the full map.
            int pairAB = pairABSelection.Data;
            int pairCD = pairCDSelection.Data;

            WriteBothPairs(pairAB, pairCD, needsDiff);
            // Restores the captured selection in the model, replacing the pair-1 values the loop
            // left behind.
            pairABSelection.Data = pairAB;
            pairCDSelection.Data = pairCD;

            //after done select the final value
            this.WriteRegisters(chip, new List<IRegister>() { pairReg });
        }

        private void WriteBothPairs(int pairAB, int pairCD, bool needsDiff)
        {
            // Computed once before the loop, so both passes write the divider when it changed.
            bool clkDivIsDirty = clkDivBuffer.Data != clkDiv.Data;
            for (int pairIndex = 0; pairIndex < maxPairValue; pairIndex++)
            {
                // Pass 0 gives AB=1, CD=0 and pass 1 gives AB=0, CD=1, the same mapping as the
                // wizard's SetPair.
                pairABSelection.Data = (pairIndex == 1 ? 0 : 1);
                pairCDSelection.Data = pairIndex;

                List<IRegister> regToWrite;
                if (clkDivIsDirty)
                {
                    clkDiv.Data = clkDivBuffer.Data;
                    regToWrite = new List<IRegister>() { pairReg, clkDivReg };
                }
                else
                {
                    regToWrite = new List<IRegister>() { pairReg };
                }

                // Written before this pass's full-map write, so the pair selection on the chip is
                // updated first.
                this.WriteRegisters(chip, regToWrite);

                //if we're on loop 1  (one pair should be selected for write)  and ab = 1 or (we're on loop 2) and cd =1 then write
                if (pairIndex == 0 && pairAB == 1 || pairIndex == 1 && pairCD == 1)
                {
                    //if the pair selection changed, invoke the diff settings sequence
                    if (needsDiff)
                    {
                        // A missing sequence throws here, before the map write of this pass.
                        InvokeSequence(DeviceSequenceId.DiffSettings);
                    }

                    this.WriteAllRegisters();
                }
            }
        }

        private void InvokeSequence(DeviceSequenceId id)
        {
            var device = this.Context as IDevice;
            DeviceSequenceTransaction sequence = null;
            // The returned flag is ignored; a null out value is what signals a missing sequence.
            device.Sequences.TryGetSequence(id, out sequence);

            if (sequence == null)
            {
                throw new InvalidOperationException("Diff Settings Sequence for AD6684 chip could not be resolved!");
            }
            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
        }

        private void WriteAllRegisters()
        {
            if (allWriter == null)
            {
                allWriter = TransactionManager.TransactionBroker.Create<WriteRegisterMapTransaction>();
            }
            allWriter.Context = chip;
            // WriteBothPairs writes addresses 9 and 264 itself, so the bulk write leaves the pair
            // selection and divider alone.
            allWriter.ExcludedAddresses = new int[] { pairReg.Address, clkDivReg.Address };
            TransactionManager.ExecuteTransaction(allWriter);
            allWriter.TryThrow();
        }

        private void WriteRegisters(IObjectNode context, IEnumerable<IRegister> registers)
        {
            if (singleWriter == null)
            {
                singleWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            singleWriter.Context = context;

            foreach (IRegister reg in registers)
            {
                // Registers are written one after another, in the order given, through the one
                // shared transaction.
                singleWriter.RegisterToWrite = reg;
                singleWriter.Data = -0x1;  //tells transaction to get data from the register value in memory map model

                TransactionManager.ExecuteTransaction(singleWriter);
                singleWriter.TryThrow();
            }
        }
    }
}
