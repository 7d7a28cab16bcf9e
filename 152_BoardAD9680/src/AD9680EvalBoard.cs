/*
 * The board binds its chip to a hardware chip on the sibling controller board and, when chip
 * overrides are applied, programs register defaults chosen by part and speed grade.
 * SpeedGradeDetect reads the grade from the trailing digits of the component id and the part from
 * its first six characters. It then sets the virtual speed grade, clock input and sample rate
 * parameters and calls one of four default-value routines. Those routines reach the hardware only
 * through Page and Write, each of which runs a single transaction and rethrows its failure.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Evaluation.Chips.Interfaces;

namespace Board.AD9680
{
    /// <summary>
    /// Evaluation board for a family of ADC parts that share this register layout; the part is
    /// chosen at run time from the component id.
    /// </summary>
    public class AD9680EvalBoard : BoardBase
    {
        /// <summary>
        /// Controller that currently holds OnControllerCollectionChanged; it is kept so the handler
        /// can be removed before a new controller is stored, leaving at most one subscription.
        /// </summary>
        private ControllerBoardBase subscribedController;

        public AD9680EvalBoard(IChipFactory chipFactory) : base(chipFactory)
        {
        }

        protected override void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
        {
            // Only the first controller board among the siblings is watched, with one handler;
            // each connection change moves it there.
            var hwController = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            // Removing the old handler first keeps repeated connection changes from stacking
            // handlers, which would bind the chip once per extra handler.
            if (subscribedController != null)
            {
                subscribedController.CollectionChanged -= OnControllerCollectionChanged;
            }
            subscribedController = hwController;

            if (hwController != null)
            {
                hwController.CollectionChanged += OnControllerCollectionChanged;
            }

            base.OnConnectionChanged(local, connected);
        }

        /// <summary>
        /// Runs on every change to the controller's collection. It looks the controller up again
        /// from Parent instead of using sender. Nothing is bound when there is no parent,
        /// controller, bindable chip or other chip.
        /// </summary>
        private void OnControllerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ControllerBoardBase hwController = null;
            if (Parent != null)
            {
                hwController = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            }

            if (hwController != null)
            {
                var chip = Children.OfType<IBindableChip>().FirstOrDefault();
                // The chip is excluded by reference so that, if it also appears among the
                // controller's devices, it is never bound to itself.
                var bindableHwChip = hwController.ChildDevices.OfType<ChipBase>().FirstOrDefault(c => c != chip);
                if (bindableHwChip != null && chip != null)
                {
                    chip.Bind(bindableHwChip);
                }
            }
        }

        /// <summary>
        /// Speed-grade detection is the only override this board applies.
        /// </summary>
        protected override void ApplyChipOverrides()
        {
            SpeedGradeDetect();
        }

        /// <summary>
        /// Writes the five per-channel registers on page 1 and then page 0. Registers 0x30 and
        /// 0x570 are written once after the loop, while page 0 is still selected. For grade 1250
        /// this writes termination 0xE, buffers 0x50, 0x50 and 0x09, and range 0x09 to each
        /// channel, then 0x18 and 0x88.
        /// </summary>
        private void AD9680DefaultValues(ChipBase chip, ulong termination, ulong buffer1, ulong buffer2, ulong buffer3, ulong IFSRange, ulong IFSControl, ulong JESDQckCfg)
        {
            for (int channel = 1; channel >= 0; channel--)
            {
                Page(chip, channel);
                Write(chip, 0x16, termination);
                Write(chip, 0x18, buffer1);
                Write(chip, 0x19, buffer2);
                Write(chip, 0x1A, buffer3);
                Write(chip, 0x25, IFSRange);
            }
            Write(chip, 0x30, IFSControl);
            Write(chip, 0x570, JESDQckCfg);
        }

        /// <summary>
        /// Same sequence as the AD9680 routine, with register 0x41E added to each channel's writes.
        /// </summary>
        private void AD6674DefaultValues(ChipBase chip, ulong termination, ulong buffer1, ulong buffer2, ulong buffer3, ulong IFSRange, ulong IFSControl, ulong nsr, ulong JESDQckCfg)
        {
            for (int channel = 1; channel >= 0; channel--)
            {
                Page(chip, channel);
                Write(chip, 0x16, termination);
                Write(chip, 0x18, buffer1);
                Write(chip, 0x19, buffer2);
                Write(chip, 0x1A, buffer3);
                Write(chip, 0x25, IFSRange);
                Write(chip, 0x41E, nsr);
            }
            Write(chip, 0x30, IFSControl);
            Write(chip, 0x570, JESDQckCfg);
        }

        /// <summary>
        /// Selects no page, so all seven registers are written once on whatever page is already
        /// selected.
        /// </summary>
        private void AD9690DefaultValues(ChipBase chip, ulong termination, ulong buffer1, ulong buffer2, ulong buffer3, ulong IFSRange, ulong IFSControl, ulong JESDQckCfg)
        {
            Write(chip, 0x16, termination);
            Write(chip, 0x18, buffer1);
            Write(chip, 0x19, buffer2);
            Write(chip, 0x1A, buffer3);
            Write(chip, 0x25, IFSRange);
            Write(chip, 0x30, IFSControl);
            Write(chip, 0x570, JESDQckCfg);
        }

        /// <summary>
        /// Only termination and the first buffer register are written per channel, followed by
        /// 0x570 once.
        /// </summary>
        private void AD9234DefaultValues(ChipBase chip, ulong termination, ulong buffer1, ulong JESDQckCfg)
        {
            for (int channel = 1; channel >= 0; channel--)
            {
                Page(chip, channel);
                Write(chip, 0x16, termination);
                Write(chip, 0x18, buffer1);
            }
            Write(chip, 0x570, JESDQckCfg);
        }

        private void SpeedGradeDetect()
        {
            var chip = ChildDevices.OfType<ChipBase>().FirstOrDefault();
            if (chip != null)
            {
                // The pattern takes the trailing run of digits. An id ending in "-1250" gives
                // 1250, while an id with no trailing digits, or digits too large for an int, skips
                // the whole method without writing anything.
                var match = Regex.Matches(Info.ComponentId, @"\d+$").Cast<Match>().FirstOrDefault();
                // Substring throws ArgumentOutOfRangeException for ids shorter than six
                // characters, and it runs before the digit check.
                string n = Info.ComponentId.ToString().Substring(0, 6);
                if (match != null && int.TryParse(match.Value, out int speedGrade))
                {
                    // Write access covers both the parameter updates and every register
                    // transaction below. ClockInput and Fs are the grade times one million, so
                    // 1250 gives 1,250,000,000.
                    using (chip.AccessControl.GetAccess(DortaTor.Csa.ThreadSafe.AccessLevel.Write))
                    {
                        ((IDeviceParameter<int>)chip.Parameters[@"virtual-parameter-speedGrade"]).Data = speedGrade;
                        ((IDeviceParameter<decimal>)chip.Parameters[@"virtual-parameter-ClockInput"]).Data = speedGrade * 1000000m;
                        ((IDeviceParameter<decimal>)chip.Parameters[@"virtual-parameter-Fs"]).Data = speedGrade * 1000000m;
                        // The parameters are already set before any branch runs, so an unknown
                        // grade or part throws with them updated but no registers written.
                        if (n == "AD9680")
                        {
                            if (speedGrade == 1250)
                            {
                                AD9680DefaultValues(chip, 0xE, 0x50, 0x50, 0x09, 0x09, 0x18, 0x88);
                            }
                            else if (speedGrade == 1000)
                            {
                                AD9680DefaultValues(chip, 0xE, 0x40, 0x50, 0x09, 0x0A, 0x18, 0x88);
                            }
                            else if (speedGrade == 820)
                            {
                                AD9680DefaultValues(chip, 0xC, 0x40, 0x40, 0x09, 0x0A, 0x14, 0x88);
                            }
                            else if (speedGrade == 500)
                            {
                                // The 500 grade differs from the faster grades in every argument
                                // except the third buffer, including the last JESD value (0x49
                                // rather than 0x88).
                                AD9680DefaultValues(chip, 0xC, 0x20, 0x60, 0x0A, 0x0C, 0x04, 0x49);
                            }
                            else
                            {
                                throw new InvalidOperationException("Speedgrade not found!");
                            }
                        }
                        else if (n == "AD9234")
                        {
                            if (speedGrade == 1000)
                            {
                                // The AD9234 supports only two grades, and its routine takes three
                                // values.
                                AD9234DefaultValues(chip, 0x3, 0x30, 0x88);
                            }
                            else if (speedGrade == 500)
                            {
                                AD9234DefaultValues(chip, 0x1, 0x20, 0x49);
                            }
                            else
                            {
                                throw new InvalidOperationException("Speedgrade not found!");
                            }
                        }
                        else if (n == "AD6674")
                        {
                            if (speedGrade == 1000)
                            {
                                // The third-to-last argument fills register 0x41E on both
                                // channels; it is 0x01 for 1000 and 750 and 0x00 for 500.
                                AD6674DefaultValues(chip, 0xE, 0x40, 0x50, 0x09, 0x0A, 0x18, 0x01, 0x88);
                            }
                            else if (speedGrade == 750)
                            {
                                AD6674DefaultValues(chip, 0xE, 0x40, 0x40, 0x09, 0x0A, 0x14, 0x01, 0x88);
                            }
                            else if (speedGrade == 500)
                            {
                                AD6674DefaultValues(chip, 0xC, 0x20, 0x60, 0x0A, 0x0C, 0x04, 0x00, 0x49);
                            }
                            else
                            {
                                throw new InvalidOperationException("Speedgrade not found!");
                            }
                        }
                        else if (n == "AD9690")
                        {
                            if (speedGrade == 1000)
                            {
                                // The AD9690 values differ slightly from the AD9680 ones at the
                                // same grade, for example buffer 0x44 against 0x40.
                                AD9690DefaultValues(chip, 0xE, 0x44, 0x50, 0x09, 0x0A, 0x18, 0x80);
                            }
                            else if (speedGrade == 500)
                            {
                                AD9690DefaultValues(chip, 0xC, 0x22, 0x60, 0x0A, 0x0C, 0x04, 0x40);
                            }
                            else
                            {
                                throw new InvalidOperationException("Speedgrade not found!");
                            }
                        }
                        else
                        {
                            // Reached when the six-character prefix matches none of the four
                            // supported parts.
                            throw new InvalidOperationException("Chip not found!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a register-write transaction on the given chip and executes it. TryThrow raises
        /// any failure, which stops the rest of the calling sequence partway through.
        /// </summary>
        private void Write(ChipBase chip, ushort address, ulong data)
        {
            var wt = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            wt.Context = chip;
            wt.Address = address;
            wt.Data = data;
            TransactionManager.ExecuteTransaction(wt);
            wt.TryThrow();
        }

        /// <summary>
        /// Selects a page in the "ADC channel" page group; later writes to paged registers go to
        /// that channel until another page is selected. Failures surface through TryThrow as in
        /// Write.
        /// </summary>
        private void Page(ChipBase chip, int page)
        {
            var sp = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            sp.Context = chip;
            sp.PageGroupName = @"ADC channel";
            sp.PageIndex = page;
            TransactionManager.ExecuteTransaction(sp);
            sp.TryThrow();
        }
    }
}
