namespace Chip.AD9144.Sequences
{
    using System;
    using System.Numerics;

    using DortaTor.Csa.UI.Transactions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Chips.Standard;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Evaluation.MemoryMap.Paged;
    using System.Linq;

    /// <summary>
    /// A sequencer transaction that automatically calibrates the DACs for the AD9144.
    /// </summary>
    [ContextName("DACCalibrate")]
    public class AD9144DACCalSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Stores a cached instance of <see cref="ReadRegisterTransaction"/>.
        /// </summary>
        private ReadRegisterTransaction readRegister;

        /// <summary>
        /// Stores a cached instance of <see cref="WriteRegisterTransaction"/>.
        /// </summary>
        private WriteRegisterTransaction writeRegister;

        /// <summary>
        /// Stores a cached instance of <see cref="SelectPageTransaction"/>.
        /// </summary>
        private SelectPageTransaction selectPage;

        /// <summary>
        /// Stores a cached instance of <see cref="PauseTransaction"/>.
        /// </summary>
        private PauseTransaction sleepTask;

        /// <summary>
        /// Executes the calibration sequence to calibration all DACs (or the
        /// defined single defined DAC).
        /// </summary>
        protected override void DoInvoke()
        {
            // Context must be a StandardMemoryChip; any other type throws InvalidCastException
            // here.
            StandardMemoryChip chip = (StandardMemoryChip)this.Context;

            // We need to store the active page index for registers on multiple
            // pages so we can restore the ActivePage index once we complete this
            // operation.
            IPagedRegister calReg = chip.MemoryMap.RegisterMaps
                .SelectMany(map => map.Registers.OfType<IPagedRegister>())
                .FirstOrDefault(reg => reg.Address == 0xE9);

            // Every page select in this method goes through calReg's page group, and the finally
            // block restores that group's active page.
            var group = calReg.PageGroup;

            // Sorted by name so that element i maps to bit i of calSelect; the bit loop below
            // reads four elements, so at least four must exist.
            var calSelects = chip.Parameters.OfType<VirtualParameter<bool>>()
                .Where(p => p.UniqueId.IndexOf("DAC_Cal_Select", StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(p => p.Name)
                .Select(p => p.Data)
                .ToArray();
            // Captured before the try so the finally block can restore it even when a write or
            // read throws.
            int oldIndex = group.ActivePageIndex;

            int calSelect = 0;

            var calPass = (VirtualParameter<bool>)chip.Parameters["virtual-parameter-Cal_Pass", true];
            var calError = (VirtualParameter<bool>)chip.Parameters["virtual-parameter-Cal_Error", true];

            // Must run before the first DoWrite; it creates the cached transactions once and
            // rebinds their Context on every invocation.
            this.Init();

            try
            {
                // Initialize calibration pass and error parameters to false.
                calError.Data = false;
                // Both flags are cleared first, so when no DAC is selected the sequence returns
                // without writing anything and reports neither pass nor error.
                calPass.Data = false;

                for (int i = 0; i < 4; i++)
                {
                    if (calSelects[i] == true)
                    {
                        // Example: selects true, false, true, false give 0b0101 = 5; all four give
                        // 15, which takes the all-DAC branch.
                        calSelect |= (1 << i);
                    }
                }

                if (calSelect == 0)
                {
                    return;
                }
                else
                {
                    // Turn off the DAC's and turn the master bias on. Sometimes the DAC's are
                    // left on when power is toggled to the chip, and the calibration needs the
                    // DAC to be off and the master bias to be turned on.
                    this.DoWrite(0xE7, 0x38);
                    this.DoWrite(0xE8, calSelect);
                    this.DoWrite(0xED, 0xA2);

                    // Turn on CAL_START, and then CAL_EN in the CAL_EN register. This is default
                    // for DAC all cal mode. This mode also uses the timeout.
                    if (calSelect == 15)
                    {
                        // If the C-code evaluation tool is being used this sequencer transaction does not
                        // timeout. Something is delaying the CALDEL0/1 counter by almost 2000. I don't know
                        // what that is, so this just puts a one second delay here to work around that issue.
                        this.DoWrite(0xE2, 0x01);
                        this.DoWrite(0xE2, 0x03);
                        this.readRegister.Address = 0x23;

                        // Polls up to 10 times at 100 ms, about one second, and stops early once
                        // either bit of 0xC0 is set.
                        for (int i = 0; i < 10; i++)
                        {
                            TransactionManager.ExecuteTransaction(this.readRegister);
                            if ((this.readRegister.Result & (BigInteger)0xC0) != 0)
                            {
                                break;
                            }

                            System.Threading.Thread.Sleep(100);
                        }

                        // Pass follows bit 7 of the last read, so if polling ran out without that
                        // bit the run reports an error.
                        calPass.Data = (this.readRegister.Result & (BigInteger)0x80) != 0;
                        calError.Data = !calPass.Data;

                        this.readRegister.RegisterToRead = calReg;
                        for (int i = 0; i < group.PageCount; ++i)
                        {
                            this.DoSelectPage(group, i);
                            TransactionManager.ExecuteTransaction(this.readRegister);
                        }
                    }
                    else
                    {
                        // Turn on CAL_START, and then CAL_EN in the CAL_EN register. This is default
                        // for single DAC cal mode. This mode does not use the timeout counter in firmware
                        // or in evaluation software.
                        this.DoWrite(0xE9, 0x01);
                        this.DoWrite(0xE9, 0x03);

                        this.readRegister.RegisterToRead = calReg;
                        int checks = 0;
                        do
                        {
                            System.Threading.Thread.Sleep(100);
                            for (int i = 0; i < group.PageCount; ++i)
                            {
                                // Page i is polled only when bit i of calSelect is set.
                                if ((calSelect & (1 << i)) != 0)
                                {
                                    this.DoSelectPage(group, i);
                                    TransactionManager.ExecuteTransaction(this.readRegister);
                                    if ((this.readRegister.Result & (BigInteger)0x80) != 0)
                                    {
                                        // Once any polled page reports either bit of 0x30,
                                        // calError stays true for the rest of the run.
                                        if ((this.readRegister.Result & (BigInteger)0x30) != 0)
                                        {
                                            calError.Data = true;
                                        }

                                        // Forces the loop to exit. The following increment brings
                                        // it to int.MaxValue without overflow, and it can no
                                        // longer equal 10, so this is not counted as a timeout.
                                        checks = int.MaxValue - 1;
                                    }
                                }
                            }

                            checks++;
                        }
                        while (checks < 10);

                        // checks is exactly 10 only when no polled page reported bit 7 in any
                        // round.
                        calError.Data = checks == 10 || calError.Data;
                        calPass.Data = !calError.Data;
                    }

                    // Runs after either calibration branch, but not on the early return or when an
                    // exception escapes.
                    this.DoWrite(0xE7, 0x30);
                }
            }
            finally
            {
                // Restores the page that was active before the sequence, so later register access
                // through this group is unaffected.
                group.ActivePageIndex = oldIndex;
            }
        }

        /// <summary>
        /// Initializes the cached transactions.
        /// </summary>
        private void Init()
        {
            if (this.writeRegister == null)
            {
                this.writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            if (this.readRegister == null)
            {
                this.readRegister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            }

            if (this.selectPage == null)
            {
                this.selectPage = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            }

            if (this.sleepTask == null)
            {
                this.sleepTask = TransactionManager.TransactionBroker.Create<PauseTransaction>();
            }

            this.writeRegister.Context = this.Context;
            this.readRegister.Context = this.Context;
            this.selectPage.Context = this.Context;
        }

        /// <summary>
        /// Executes a register write transaction for the provided <paramref name="address"/> and <paramref name="data"/>.
        /// </summary>
        /// <param name="address">Starting address of the register.</param>
        /// <param name="data">Data to write to the register. This data is masked by the register size.</param>
        private void DoWrite(int address, BigInteger data)
        {
            this.writeRegister.Address = address;
            this.writeRegister.Data = data;
            TransactionManager.ExecuteTransaction(this.writeRegister);
        }

        private void DoSelectPage(PageGroup group, int index)
        {
            this.selectPage.Context = this.Context;
            this.selectPage.PageGroupName = group.PageGroupName;
            this.selectPage.PageIndex = index;

            TransactionManager.ExecuteTransaction(this.selectPage);
        }
    }
}
