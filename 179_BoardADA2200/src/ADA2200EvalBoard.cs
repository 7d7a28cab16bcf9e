/*
 * Adds two board-level parameters that control writing boot data to an EEPROM. Once chips are
 * resolved, it wraps the register access of the first child memory chip whose name contains
 * ADA2200 in a controller that surrounds every transfer with GPIO writes.
 */
namespace Board.ADA2200
{
    using System.Linq;
    using DortaTor.Csa.Classes;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Chips.Standard;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Implements <see cref="IEvalBoard"/> using <see cref="BoardBase"/> for ADA2200 Evaluation Board.
    /// </summary>
    public class ADA2200EvalBoard : BoardBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ADA2200EvalBoard"/> class.
        /// </summary>
        /// <param name="factory">Chip factory to resolve the Part RALDAREN chip</param>
        public ADA2200EvalBoard(IChipFactory factory)
            : base(factory)
        {
            // The stored int values are 0, 1 and 2. The boot sequence treats 0 as skip and 1 as
            // reset defaults for non-coefficient registers, and any other value as current data
            // everywhere.
            VirtualEnumerationValidator<int> validator = new VirtualEnumerationValidator<int>(new EnumerationElement<int>[]
            {
                new EnumerationElement<int>("Do Not Update", 0),
                new EnumerationElement<int>("Filter & Defaults", 1),
                new EnumerationElement<int>("Filter & Current", 2)
            });

            IDeviceParameter param = new VirtualParameter<int>("Write to Boot EEPROM", "UpdateWriteBootEeprom", 0, validator, Widgets.Selector);
            this.InternalParameters.Add(param);
            // Limited to 0x50 through 0x57 in steps of 1, with a default of 0x51. The boot
            // sequence finds it by a unique id ending in BootEepromAddress.
            param = new VirtualParameter<byte>("Boot EEPROM Address", "BootEepromAddress", 0x51, new VirtualRangeValidator<byte>(0x50, 0x57, 1), Widgets.Number);
            this.InternalParameters.Add(param);
        }

        /// <inheritdoc />
        protected override void ApplyChipOverrides()
        {
            var map = this.Children.OfType<StandardMemoryChip>().Where(chip => chip.Name.Contains("ADA2200")).Select(chip => chip.MemoryMap).FirstOrDefault();

            // If no child memory chip matches, register access is left as it was.
            if (map != null)
            {
                map.InitializeRegisterController(new ADA2200RegisterController(new RaldarenSpiRegisterController(16, 8)));
            }
        }
    }
}
