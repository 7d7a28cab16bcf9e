/*
 * Configures an AD9695 evaluation board and ties its chip to the controller board it sits beside.
 * On connection changes it keeps one subscription to the first controller board among the parent's
 * children. Each change in that controller's collection binds the board's first bindable chip to a
 * chip of the controller and stores the controller's name in the chip. ApplyChipOverrides takes a
 * speed grade from the trailing digits of the component id and sets the first chip's speed grade
 * and clock input. For AD9695 parts it also writes per-grade default values to five registers on
 * both pages of page group M1, using the Page and Write helpers.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Board.AD9695
{
    public class AD9695Board : BoardBase
    {
        /// <summary>
        /// Assigned by FpgaProgrammer when the board has an FPGA image check handler; the
        /// CheckState sequence runs it in place of the standard image check handler.
        /// </summary>
        public ProtocolHandler ImageCheckHandler { get; set; }
        private ControllerBoardBase subscribedController;
        public AD9695Board(DortaTor.Csa.Evaluation.Chips.IChipFactory chipFactory) : base(chipFactory)
        {
        }

        protected override void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
        {
            var c = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            // The old handler is removed before the new controller is stored, so a controller that
            // has left the parent no longer drives this board.
            if (subscribedController != null)
            {
                subscribedController.CollectionChanged -= OnControllerCollectionChanged;
            }
            subscribedController = c;
            if (c != null)
            {
                // Removing before adding keeps exactly one handler attached, even if the same
                // controller is found again.
                c.CollectionChanged -= OnControllerCollectionChanged;
                c.CollectionChanged += OnControllerCollectionChanged;
            }

            base.OnConnectionChanged(local, connected);
        }

        private void OnControllerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ControllerBoardBase controller = null;

            if (Parent != null)
            {
                controller = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            }

            if (controller != null)
            {
                var chip = Children.OfType<IBindableChip>().FirstOrDefault();
                // The board's own chip is excluded, so the chip is never bound to itself.
                var preferredController = controller.ChildDevices.OfType<ChipBase>().FirstOrDefault(c => c != chip);

                if (preferredController != null && chip != null)
                {
                    chip.Bind(preferredController);

                    // The fpgaName parameter is only written when the bindable chip is also a
                    // ChipBase.
                    if (chip is ChipBase chipBase)
                    {
                        ((IDeviceParameter<string>)chipBase.Parameters["virtual-parameter-fpgaName"]).Data = controller.Name;
                    }
                }
            }
        }

        /// <summary>
        /// The same five values go to page 1 and then page 0, so page 0 is still selected when the
        /// loop ends.
        /// </summary>
        private void DefaultValues(ChipBase chip, ulong buffer_cont1, ulong buffer_cont2, ulong buffer_cont3, ulong buffer_cont4, ulong buffer_cont5) 
        {
            for (int page = 1; page >= 0; page--)
            {
                Page(chip, page);
                Write(chip, 0x1A4C, buffer_cont1);
                Write(chip, 0x1A4D, buffer_cont2);
                Write(chip, 0x1B03, buffer_cont3);
                Write(chip, 0x1B08, buffer_cont4);
                Write(chip, 0x1B10, buffer_cont5);
            }

        }
        protected override void ApplyChipOverrides()
        {
            var firstChip = ChildDevices.OfType<ChipBase>().FirstOrDefault();

            if (firstChip != null)
            {
                // Only the digits at the very end of the id count; for example, an id ending in
                // 1300 gives speed grade 1300 and a clock input of 1300 * 1e6 = 1.3e9. Substring
                // throws ArgumentOutOfRangeException if the id is shorter than six characters.
                var numberMatch = System.Text.RegularExpressions.Regex.Matches(Info.ComponentId, @"\d+$").Cast<System.Text.RegularExpressions.Match>().FirstOrDefault();
                string AD9695Part = Info.ComponentId.ToString().Substring(0, 6);

                // If there are no trailing digits, or they do not fit in an int, no parameter or
                // register is written.
                if (numberMatch != null && Int32.TryParse(numberMatch.Value, out var numberValue))
                {
                    // Write access is held across the parameter updates and all register writes,
                    // including the page switches.
                    using (firstChip.AccessControl.GetAccess(DortaTor.Csa.ThreadSafe.AccessLevel.Write))
                    {
                        ((IDeviceParameter<int>)firstChip.Parameters["virtual-parameter-speedGrade"]).Data = numberValue;
                        ((IDeviceParameter<decimal>)firstChip.Parameters["virtual-parameter-ClockInput"]).Data = numberValue * (decimal)1e6;

                        // Parts with other prefixes get only the speed grade and clock input, with
                        // no register defaults.
                        if (AD9695Part == "AD9695")
                        {
                            if (numberValue == 1300)
                            {
                                DefaultValues(firstChip, 0xF, 0xF, 0x2, 0xC1, 0x0000);       //fs = 1.3 GHz
                            }
                            else if (numberValue == 625)
                            {
                                DefaultValues(firstChip, 0x8, 0x8, 0x0, 0x01, 0x0000);       //fs = 625 MHz
                            }
                            else
                            {
                                // The speed grade and clock input parameters have already been set
                                // when this throws.
                                throw new InvalidOperationException("Speedgrade not found!");
                            }
                        }
                    }
                }              
            }
        }

        /// <summary>
        /// Writes to a chip register.
        /// </summary>
        private void Write(ChipBase chip, ushort address, ulong data)
        {
            // Write and Page both execute their transaction and then call TryThrow, so a failed
            // transfer surfaces here and DefaultValues stops at the first failure.
            var writeTransaction = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            writeTransaction.Context = chip;
            writeTransaction.Address = address;
            writeTransaction.Data = data;

            TransactionManager.ExecuteTransaction(writeTransaction);

            writeTransaction.TryThrow();
        }

        private void Page(ChipBase chip, int page)
        {
            var transaction = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            transaction.Context = chip;
            // The page index applies to page group M1, which must match the registers written by
            // DefaultValues.
            transaction.PageGroupName = "M1";
            transaction.PageIndex = page;

            TransactionManager.ExecuteTransaction(transaction);

            transaction.TryThrow();
        }
    }
}
