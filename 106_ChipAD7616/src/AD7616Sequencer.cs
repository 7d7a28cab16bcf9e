/*
 * Translates between the AD7616's sequencer registers and the per-channel capture enables, in both
 * directions. Each sequence register holds one step of two channel slots: a low-group channel in
 * bits 0–3 and a high-group channel offset in bits 4–7, with bit 8 marking the final step.
 * Register 3 holds the single pair used when sequencing is off. The constructor gathers these
 * registers and parameters, then binds the channel enables to the register bit fields through an
 * ActionConverter whose two delegates call FromRegisters/FromChannelRegister or
 * ToRegisters(GenerateAutoSequence()). Every register write goes through one reused
 * SetRegisterTransaction, and the isConverting flag silences the binding delegates while a
 * conversion is writing.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace Chip.AD7616
{
    /// <summary>
    /// Provides a set of routines for converting from the AD7616 sequencer registers to channel enables and back.
    /// </summary>
    public class AD7616Sequencer
    {
        private readonly AD7616Chip chip;
        private readonly DeviceParameterBindingCollection bindings;

        /// <summary>
        /// Registers at address 32 and above, sorted by address, so the list index is the step
        /// number. Each register holds two channel slots, so the sequence capacity is twice the
        /// count.
        /// </summary>
        private readonly List<IRegister> sequenceRegs;
        /// <summary>
        /// Register at address 3, decoded like a single sequence step when the sequencer is
        /// disabled; First throws if no register has that address.
        /// </summary>
        private readonly IRegister channelReg;
        /// <summary>
        /// Each channel's "isenabled" capture setting, in chip.Channels order; these form the
        /// channel side of the binding.
        /// </summary>
        private readonly IDeviceParameter[] chanEnables;

        private readonly IDeviceParameter<bool> useParallel;
        private readonly IDeviceParameter<bool> seqEn;
        private readonly IDeviceParameter<bool> burstEn;
        private readonly IDeviceParameter<bool> autoSequence;

        private SetRegisterTransaction registerSetter;
        private IDeviceParameter<bool>[] stepEnables;

        /// <summary>
        /// True while a conversion method runs; the binding delegates check it and return without
        /// acting, so the register and enable writes a conversion makes do not start another
        /// conversion.
        /// </summary>
        private bool isConverting;

        /// <summary>
        /// Initializes a new instance of the <see cref="AD7616Sequencer"/> class.
        /// </summary>
        /// <param name="chip">The chip.</param>
        /// <param name="bindings">The parameter bindings.</param>
        public AD7616Sequencer(AD7616Chip chip, DeviceParameterBindingCollection bindings)
        {
            this.chip = chip;
            this.bindings = bindings;

            // Collect the sequence registers.
            this.sequenceRegs = this.chip.MemoryMap.RegisterMaps
                                .SelectMany(m => m.Registers)
                                .Where(reg => reg.Address >= 32)
                                .OrderBy(reg => reg.Address).ToList();

            // Collect the channel register.
            this.channelReg = this.chip.MemoryMap.RegisterMaps.SelectMany(m => m.Registers.Where(r => r.Address == 3)).First();

            // Collect the channel enable parameters.
            this.chanEnables = this.chip.Channels.Select(ch => ch.CaptureSettings["isenabled"]).ToArray();

            // Collect the step enable parameters.
            this.stepEnables = this.chip.Parameters.OfType<IDeviceParameter<bool>>()
                               .Where(p => p.UniqueId.StartsWithOrdinal("SSREN", true)).ToArray();

            // Remaining parameters.
            this.useParallel = (IDeviceParameter<bool>)this.chip.ChannelConfiguration["useparallelcapture"];
            this.autoSequence = (IDeviceParameter<bool>)this.chip.ChannelConfiguration["autosequence"];
            this.seqEn = (IDeviceParameter<bool>)this.chip.Parameters["SEQEN"];
            this.burstEn = (IDeviceParameter<bool>)this.chip.Parameters["BURSTEN"];

            InitialiseChannelBindings();
        }

        /// <summary>
        /// Gets the step count.
        /// </summary>
        public int StepCount
        {
            get 
            {
                // Sequence steps only apply when capture is parallel and the sequencer is on;
                // otherwise each capture uses one conversion pair, read from the channel register.
                if (this.useParallel.Data && this.seqEn.Data)
                {
                    // With auto sequencing the step count is the larger of the enabled low-group
                    // (ID below 8) and high-group counts, since GenerateAutoSequence pairs them
                    // index by index; e.g. three low channels and one high channel give three
                    // steps.
                    if (this.autoSequence.Data)
                    {
                        // Automatically generated sequence.
                        return Math.Max(this.chip.Channels.Count(ch => ch.ChannelId < 8 && ch.CaptureSettings.IsEnabled), 
                                        this.chip.Channels.Count(ch => ch.ChannelId >= 8 && ch.CaptureSettings.IsEnabled));
                    }
                    else
                    {
                        // Calculate the number of steps.
                        int count = this.sequenceRegs.TakeWhile(reg => !reg.Data.IsBitSet(8)).Count();
                        // Steps run up to and including the first register with bit 8 set. If the
                        // third register is the first with it, TakeWhile counts 2 and the result
                        // is 3; if no register has it, there is no end marker and 0 is returned.
                        return (count == this.sequenceRegs.Count) ? 0 : count + 1;
                    }
                }

                // Use register.
                return 1;
            }
        }

        /// <summary>
        /// Gets the register setter.
        /// </summary>
        private SetRegisterTransaction RegisterSetter
        {
            get
            {
                // Created on first use and then reused for every register write, with the chip as
                // its context.
                if (this.registerSetter == null)
                {
                    this.registerSetter = TransactionManager.TransactionBroker
                                                            .Create<SetRegisterTransaction>();
                    this.registerSetter.Context = this.chip;
                    this.registerSetter.PageIndex = -1;
                }

                return this.registerSetter;
            }
        }

        #region API

        /// <summary>
        /// Converts from a sequence of channels to register values.
        /// </summary>
        /// <param name="channelSeq">The channel sequence, two channels per step.</param>
        /// <exception cref="System.InvalidOperationException">Thrown when the number if channels is too large for the number of registers.</exception>
        public void ToRegisters(DeviceDataSource[] channelSeq)
        {
            try
            {
                // Set before any write so the bindings ignore the register changes this method
                // makes; the finally block clears it even when an exception is thrown.
                isConverting = true;

                // N registers accept at most 2N entries. The check runs before anything is
                // written, so the registers are unchanged when it fails.
                if (channelSeq.Length > this.sequenceRegs.Count * 2)
                {
                    throw new InvalidOperationException("There are not enough sequence registers for the selected sequence!");
                }

                // Stop & clear the sequencer.
                this.sequenceRegs.ForEach(r => SetRegister(r, r.Data.SetBit(8, BigInteger.Zero)));

                // Clearing bit 8 on every register first means no stale end marker survives past
                // the new sequence. An empty sequence returns here with no register marked, which
                // StepCount reports as 0 steps.
                if (channelSeq.Length == 0)
                {
                    return;
                }

                // Write the new sequence.
                int step = 0;
                int regVal = 0;
                for (int i = 0; i < channelSeq.Length; i += 2)
                {
                    // The first entry of a pair goes in bits 0–3 as its channel ID and the second
                    // in bits 4–7 as its ID modulo 8, with 0xF for a null slot; e.g. channels 2
                    // and 10 give 0x22, and channel 5 with a null partner gives 0xF5. The value
                    // fits in 8 bits, so bit 8 stays clear.
                    regVal =
                        ((channelSeq[i] is NullDeviceDataSource) ? 0x0F : channelSeq[i].ChannelId) |
                        ((channelSeq[i + 1] is NullDeviceDataSource) ? 0xF0 : ((channelSeq[i + 1].ChannelId % 8) << 4));

                    SetRegister(this.sequenceRegs[step++], regVal);
                }

                // Mark the last step.
                step--;
                // After step-- the index points at the last register written; setting bit 8 in its
                // data marks the final step, e.g. a six-entry sequence marks the third register.
                SetRegister(this.sequenceRegs[step], this.sequenceRegs[step].Data.SetBit(8, BigInteger.One));
            }
            finally
            {
                isConverting = false;
            }
        }

        /// <summary>
        /// Converts the sequencer registers to channel enables.
        /// </summary>
        /// <returns>The channel sequence, two channels per step.</returns>
        /// <exception cref="System.ArgumentException">Invalid Sequencer Configuration, SSREN must be enabled in at least one sequencer register!</exception>
        public DeviceDataSource[] FromRegisters()
        {
            try
            {
                isConverting = true;

                List<DeviceDataSource> newChannels = new List<DeviceDataSource>();
                // The sequence is padded with the chip's null channel; First throws if
                // chip.Channels contains none.
                NullDeviceDataSource nullCh = this.chip.Channels.OfType<NullDeviceDataSource>().First();
                var capChannels = this.chip.Channels.ToList();
                // All channels are disabled before validation, so an invalid configuration leaves
                // every channel disabled; only channels named in the sequence are re-enabled
                // below.
                capChannels.ForEach(ch => ch.CaptureSettings.IsEnabled = false);

                if (!this.sequenceRegs.Any(reg => reg.Data.IsBitSet(8)))
                {
                    throw new ArgumentException("Invalid Sequencer Configuration, SSREN must be enabled in at least one sequencer register!");
                }

                foreach (IRegister reg in this.sequenceRegs)
                {
                    // This undoes the ToRegisters encoding: bits 0–3 select a channel with ID
                    // below 8, and bits 4–7 plus 8 select a high-group channel. A slot matching no
                    // channel, such as a low nibble of 0xF, becomes the null channel and stays
                    // disabled; e.g. data 0x123 yields channels 3 and 10 and ends the loop.
                    var ch1 = capChannels.FirstOrDefault(ch => ch.ChannelId < 8 && ch.ChannelId == ((int)reg.Data & 0xF)) ?? nullCh;
                    var ch2 = capChannels.FirstOrDefault(ch => ch.ChannelId == (((int)reg.Data >> 4) & 0xF) + 8) ?? nullCh;
                    ch1.CaptureSettings.IsEnabled = !(ch1 == nullCh);
                    ch2.CaptureSettings.IsEnabled = !(ch2 == nullCh);

                    newChannels.Add(ch1);
                    newChannels.Add(ch2);
                    // Registers after the first one with bit 8 set are not read, and each register
                    // that is read adds exactly two entries.
                    if (reg.Data.IsBitSet(8)) break;
                }

                return newChannels.ToArray();
            }
            finally
            {
                isConverting = false;
            }
        }

        /// <summary>
        /// Converts the channel register to channel enables.
        /// </summary>
        /// <returns>The two selected channels.</returns>
        public DeviceDataSource[] FromChannelRegister()
        {
            try
            {
                isConverting = true;

                var capChannels = this.chip.Channels.ToList();
                NullDeviceDataSource nullCh = capChannels.OfType<NullDeviceDataSource>().First();
                capChannels.ForEach(ch => ch.CaptureSettings.IsEnabled = false);

                // This is the same decode as one FromRegisters step, applied to register 3, so the
                // result always has exactly two entries.
                var ch1 = capChannels.FirstOrDefault(ch => ch.ChannelId < 8 && ch.ChannelId == ((int)this.channelReg.Data & 0xF)) ?? nullCh;
                var ch2 = capChannels.FirstOrDefault(ch => ch.ChannelId == (((int)this.channelReg.Data >> 4) & 0xF) + 8) ?? nullCh;
                ch1.CaptureSettings.IsEnabled = !(ch1 == nullCh);
                ch2.CaptureSettings.IsEnabled = !(ch2 == nullCh);

                return new DeviceDataSource[] { ch1, ch2 };
            }
            finally
            {
                isConverting = false;
            }
        }

        /// <summary>
        /// Creates the automatic sequence.
        /// </summary>
        /// <returns></returns>
        public DeviceDataSource[] GenerateAutoSequence()
        {
            // Enabled channels keep chip.Channels order within each group, and the low-group and
            // high-group lists are then paired index by index.
            var enChannels = chip.Channels.Where(ch => ch.CaptureSettings.IsEnabled).ToArray();
            var enChannels1 = enChannels.Where(ch => ch.ChannelId < 8).ToArray();
            var enChannels2 = enChannels.Where(ch => ch.ChannelId >= 8).ToArray();

            NullDeviceDataSource nullCh = this.chip.Channels.OfType<NullDeviceDataSource>().First();

            // Each step takes one channel from each group, so the length is twice the larger group
            // and the shorter group is padded with the null channel; e.g. low channels 0, 1, 2 and
            // high channel 8 give [0, 8, 1, null, 2, null].
            int length = Math.Max(enChannels1.Length, enChannels2.Length) * 2; 
            DeviceDataSource[] chSeq = new DeviceDataSource[length];
            int oldIndex = 0;
            for (int newIndex = 0; newIndex < chSeq.Length; newIndex += 2)
            {
                chSeq[newIndex] = oldIndex < enChannels1.Length ? enChannels1[oldIndex] : nullCh;
                chSeq[newIndex + 1] = oldIndex < enChannels2.Length ? enChannels2[oldIndex] : nullCh;
                oldIndex++;
            }

            return chSeq;
        }


        #endregion

        /// <summary>
        /// Initialises the channel bindings.
        /// </summary>
        private void InitialiseChannelBindings()
        {
            // Convert remaining parameters.
            IEnumerable<IDeviceParameter> regParams = sequenceRegs.SelectMany(r => 
                                                                    r.GetBitFieldsWithinElement(true)).Concat(new IDeviceParameter[] 
                                                                                                              {
                                                                                                                  autoSequence,
                                                                                                                  useParallel,
                                                                                                                  seqEn
                                                                                                              }).Concat(
                                                                        channelReg.GetBitFieldsWithinElement(true));

            bindings.CreateBinding(chanEnables, regParams,                                 
                                   new ActionConverter((source, target) =>
                                                {
                                                    if (!this.useParallel.Data  || this.isConverting)
                                                    {
                                                        return;
                                                    }

                                                    if (this.seqEn.Data)
                                                    {
                                                        this.FromRegisters();
                                                    }
                                                    else 
                                                    {
                                                        this.FromChannelRegister();
                                                    }

                                                }, 
                                                (target, source) =>
                                                {
                                                   if (this.useParallel.Data && !this.isConverting)
                                                   {
                                                       if (!this.autoSequence.Data)
                                                       {
                                                           throw new InvalidOperationException("Cannot convert enabled channels to sequencer unless AutoSequence is enabled.");
                                                       }

                                                       // This rewrites the sequencer: every sequence
                                                       // register loses bit 8, and the generated pairs are
                                                       // written starting from the first register.
                                                       this.ToRegisters(this.GenerateAutoSequence());
                                                   }
                                                }));
        }

        /// <summary>
        /// Sets the selected register. 
        /// </summary>
        /// <param name="reg">The register.</param>
        /// <param name="data">The data.</param>
        private void SetRegister(IRegister reg, BigInteger data)
        {
            if (this.registerSetter == null)
            {
                this.registerSetter = TransactionManager.TransactionBroker
                                                        .Create<SetRegisterTransaction>();
                this.registerSetter.Context = this.chip;
                this.registerSetter.PageIndex = -1;
            }

            // Because one transaction object is reused, its target register and data are
            // overwritten here before each execution, and TryThrow is called on it before
            // returning, so each write is checked before the next one is set up.
            this.registerSetter.RegisterToWrite = reg;
            this.registerSetter.Data = data;

            TransactionManager.ExecuteTransaction(this.RegisterSetter);
            this.RegisterSetter.TryThrow();
        }
    }
}
