/*
 * Wraps a chip for the UI and adds memory-map checks and a command that navigates to the chip's
 * memory map by name. The command is built only when ChipHasMemoryMap is true at construction.
 * Otherwise OpenMemoryMapCommand returns null.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    public class ChipViewModel : DeviceSequencesViewModel
    {
        private readonly Command openMemoryMapCommand;
        private readonly ChipBase chip;

        public ChipViewModel(ChipBase chip)
            : base(chip)
        {
            this.chip = chip;

            // The command lambda captures this transaction and passes MemoryMapName to it as a
            // relative path.
            var navRelative = TransactionManager.TransactionBroker.Create<NavigateToRelativePathTransaction>();

            if (ChipHasMemoryMap)
            {
                this.openMemoryMapCommand =
                    new Command(
                        this,
                        _ => ChipHasMemoryMap,
                        _ => navRelative.Command.Execute(MemoryMapName));
            }
        }

        public string MemoryMapName
        {
            get
            {
                var block = this.chip as IMemoryMapDevice;
                if (block == null || block.MemoryMap == null)
                {
                    return null;
                }

                return block.MemoryMap.Name;
            }
        }

        public bool ChipHasMemoryMap
        {
            get
            {
                var block = this.chip as IMemoryMapDevice;
                // An empty map gives false here, although MemoryMapName still returns its name.
                return block != null && block.MemoryMap != null
                    && block.MemoryMap.RegisterMaps.Any();
            }
        }

        public bool ChipHasDeviceView
        {
            get
            {
                return this.chip.DeviceBlock != null;
            }
        }

        public Command OpenMemoryMapCommand
        {
            get { return this.openMemoryMapCommand; }
        }
    }
}
