using System.Collections.Specialized;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Utilities;

namespace Board.AD9208
{
    /// <summary>
    /// "Board" definition
    /// </summary>
    /// <remarks>
    /// This contains the board-specific sequence and other behaviors required to be implemented based upon the 
    /// specifications of the system in which this AD9208Board could be operated.
    /// </remarks>
    public class AD9208Board : BoardBase
    {
        /// <summary>
        /// When AD9208Board is connected to a controller, this provides a mean to attach controller-FPGA specific handlers to AD9208Board
        /// for operations such as triggering handlers and FPGA image check.
        /// </summary>
        public ProtocolHandler ImageCheckHandler { get; set; }

        /// <summary>
        /// The controller board whose collection changes are currently being watched.
        /// </summary>
        private ControllerBoardBase watchedController;

        /// <summary>
        /// Creates an instance of AD9208Board
        /// </summary>
        /// <param name="chipFactory">
        /// The chip factory that was used to create the structures for this instance of AD9208Board.
        /// </param>
        public AD9208Board(IChipFactory chipFactory) : base(chipFactory) { }

        /// <summary>
        /// Handles connection changes to this board.  This triggers binding to AD9208 chip.
        /// </summary>
        /// <param name="local">
        /// The local connection interface to which the connected connector uses.
        /// </param>
        /// <param name="connected">
        /// The interface which this system is connected to
        /// </param>
        protected override void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
        {
            // Only the first controller board among the siblings is watched; if none is present
            // yet, no handler is attached and binding never happens from here.
            var parent = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (watchedController != null)
            {
                watchedController.CollectionChanged -= OnControllerCollectionChanged;
            }
            watchedController = parent;
            if (parent != null)
            {
                // Only one subscription is kept, on the current controller board.
                parent.CollectionChanged += OnControllerCollectionChanged;
            }

            base.OnConnectionChanged(local, connected);
        }

        /// <summary>
        /// Re-binds the converter chip whenever the controller's collection changes, because the
        /// FPGA chip may only appear after the controller loads its image.
        /// </summary>
        private void OnControllerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ControllerBoardBase parent = null;
            if (Parent != null)
            {
                parent = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            }

            if (parent != null)
            {
                // lookup current bindable chip
                var chip = Children.OfType<IBindableChip>().FirstOrDefault();
                // The FPGA is taken as the first chip on the controller that is not the converter
                // chip itself.
                var fpgaChip = parent.ChildDevices.OfType<ChipBase>()
                    .FirstOrDefault(c => c != chip);
                if (fpgaChip != null && chip != null)
                {
                    chip.Bind(fpgaChip);

                    // Binding needs an IBindableChip, but the FPGA name parameter lives on
                    // ChipBase, so it is only set when the chip is both.
                    if (chip is ChipBase deviceChip)
                    {
                        ((IDeviceParameter<string>)deviceChip.Parameters["virtual-parameter-fpgaName"]).Data = parent.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Applies any overrides to the chip defined by this board
        /// </summary>
        protected override void ApplyChipOverrides()
        {
            var chip = ChildDevices.OfType<ChipBase>().FirstOrDefault();
            if (chip != null)
            {
                // Takes the trailing digits of the component id as the speed grade; for example,
                // an id ending in "3000" gives 3000. An id without trailing digits leaves the
                // parameter unchanged.
                var firstMatch = System.Text.RegularExpressions.Regex.Matches(Info.ComponentId, @"\d+$").Cast<System.Text.RegularExpressions.Match>().FirstOrDefault();
                if (firstMatch != null && int.TryParse(firstMatch.Value, out var speedGradeValue))
                {
                    // The parameter write is done while holding the chip's access lock.
                    using (chip.AccessControl.GetAccess(DortaTor.Csa.ThreadSafe.AccessLevel.Write))
                    {
                        ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-speedGrade"]).Data = speedGradeValue;
                    }
                }
            }
        }
    }
}
