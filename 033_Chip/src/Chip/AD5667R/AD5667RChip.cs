/*
 * Models a two-channel DAC chip and exposes its DAC A value, its DAC B value and a command option
 * as internal parameters. The constructor builds these parameters and passes the same list and
 * option objects to an AD5667_RegisterController. On each register write, the controller reads the
 * option and updates the DAC values, so the chip and the controller share this state.
 */
using System.Collections.Generic;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Chip.AD5667R
{
    public sealed class AD5667RChip : WriteOnlyMemoryChip
    {
        /// <summary>
        /// These are the command codes that the register controller compares with the Command
        /// Option value. The plain input-register write, 0x00, has no constant.
        /// </summary>
        public const int UpdateAll = 0x02;
        public const int UpdateDAC = 0x03;

        public int addressWidth = 8;
        bool msbFirst = true;
        bool isWriteOnly = true;
        /// <summary>
        /// This list is shared with the register controller and the sequences, which all index it
        /// by position: 0 is DAC A and 1 is DAC B. The add order in InitDacValues fixes that
        /// mapping.
        /// </summary>
        List<VirtualParameter<int>> dacValues = new List<VirtualParameter<int>>();

        public AD5667RChip()
        {
            // Fills the list before it is handed to the controller, so the controller gets both
            // channels already in place.
            InitDacValues();

            var UpdateModeValidator = new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("Write to Input Register", 0x00),
                new EnumerationElement<int>("Write to Input Register n, Update All", UpdateAll),
                new EnumerationElement<int>("Write to and Update DAC Channel n", UpdateDAC)
            });

            var CommandOption = new VirtualParameter<int>("Command Option",
                            "cmdoption",
                            default(int),
                            UpdateModeValidator,
                            Widgets.Selector);

            // The controller reads this parameter's Data on every register write to choose the
            // command bits.
            InternalParameters.Add(CommandOption);
            
            //
            // Initialize Register Controller
            //
            MemoryMap.InitializeRegisterController(new AD5667_RegisterController(isWriteOnly, addressWidth, msbFirst, dacValues, CommandOption));
        }

        public List<VirtualParameter<int>> DacValues
        {
            get { return this.dacValues; }
        }

        void InitDacValues()
        {
            // The range 0 to 65535 keeps each value within the 16 data bits that the controller
            // places above the low byte of its write word.
            var dacAValue = new VirtualParameter<int>("DAC A",
                                "DAC_A",
                                default(int),
                                new VirtualRangeValidator<int>(0, 65535),
                                Widgets.IntegerEntryDecimalHex);
            var dacBValue = new VirtualParameter<int>("DAC B",
                                "DAC_B",
                                default(int),
                                new VirtualRangeValidator<int>(0, 65535),
                                Widgets.IntegerEntryDecimalHex);

            dacValues.Add(dacAValue);
            this.InternalParameters.Add(dacAValue);
            dacValues.Add(dacBValue);
            this.InternalParameters.Add(dacBValue);

        }
    }
}
