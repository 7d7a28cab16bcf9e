using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Board.AD9694
{
    /// <summary>
    /// Implementation of BoardBase for AD9694 and related evaluation boards.
    /// </summary>
    public class AD9694Board : BoardBase
    {
        /// <summary>
        /// Gets the chip for the AD9694
        /// </summary>
        public StandardCaptureChip AD9694Chip { get; private set; }

        /// <summary>
        /// Gets the FPGA controller chip.
        /// </summary>
        public ChipBase FpgaChip { get; private set; }

        private ControllerBoardBase subscribedController;

        /// <summary>
        /// Initializes a new instance of the <see cref="AD9694Board"/> class.
        /// </summary>
        /// <param name="chipFactory">The chip factory.</param>
        public AD9694Board(IChipFactory chipFactory)
            : base(chipFactory)
        {

        }

        #region Initialization

        /// <summary>
        /// Provides custom initialization for physical device parameters.  Overrides <see cref="ObjectNode.InitializeParameters"/>
        /// </summary>
        protected override void InitializeParameters()
        {
            base.InitializeParameters();
        }

        /// <summary>
        /// Called when the connection between hardware nodes changes.
        /// </summary>
        /// <param name="local">The local connector on this object.</param>
        /// <param name="connected">The connector on another object to which the local is connected.</param>
        protected override void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
        {
            // Each connection change moves the single CollectionChanged subscription to the first
            // controller board under the same parent.
            ControllerBoardBase parent = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (subscribedController != null)
            {
                subscribedController.CollectionChanged -= OnControllerCollectionChanged;
            }
            subscribedController = parent;
            if (parent != null)
            {
                // Binding waits for the controller's collection to change, because its child
                // devices may not exist yet when the connection is made.
                parent.CollectionChanged += OnControllerCollectionChanged;
            }

            // The base connection handling runs only after the subscription is in place.
            base.OnConnectionChanged(local, connected);
        }

        /// <summary>
        /// Binds the first bindable chip on this board to the first chip under the controller that
        /// is not that same chip, and records the controller name on the chip.
        /// </summary>
        private void OnControllerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ControllerBoardBase controller = null;
            // Parent can be null here, so the controller lookup is guarded.
            if (Parent != null)
            {
                controller = Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            }

            if (controller != null)
            {
                var chip = Children.OfType<IBindableChip>().FirstOrDefault();

                // Skipping the chip itself keeps the converter from being bound to itself if it
                // also appears among the controller's devices.
                var fpgaChip = controller.ChildDevices.OfType<ChipBase>().FirstOrDefault(c => c != chip);
                FpgaChip = fpgaChip;

                // If the controller has no chip yet, FpgaChip is left null and nothing is bound.
                if (FpgaChip != null && chip is IBindableChip)
                {
                    chip.Bind(FpgaChip);
                    // The FPGA name is written only when the bound chip is also a ChipBase,
                    // because only ChipBase exposes Parameters.
                    if (chip is ChipBase)
                    {
                        ((IDeviceParameter<string>)(chip as ChipBase).Parameters["virtual-parameter-fpgaName"]).Data = controller.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Applies any chip specific parameter overrides to the current chip.
        /// </summary>
        protected override void ApplyChipOverrides()
        {
            // The first child chip must be a StandardCaptureChip; any other type leaves AD9694Chip
            // null, and the next line then throws.
            AD9694Chip = Children.OfType<ChipBase>().FirstOrDefault() as StandardCaptureChip;
            var speedParam = AD9694Chip.Parameters["virtual-parameter-speedGrade"] as VirtualParameter<int>;
            var chipId = AD9694Chip.Parameters["virtual-parameter-chip-id"] as VirtualParameter<int>;

            // The chip id is a virtual parameter, so read-write access is taken first. Only the
            // 9094 variant sets a speed grade (1000); the others keep their default.
            using (chipId.AccessControl.GetAccess(AccessLevel.ReadWrite))
            {
                switch (Info.Name)
                {
                    case "AD9694-500EBZ":
                        chipId.Data = 9694;
                        break;
                    case "AD9094-1000EBZ":
                        chipId.Data = 9094;
                        speedParam.Data = 1000;
                        break;
                    case "AD6684-500EBZ":
                        chipId.Data = 6684;
                        break;
                    // Any board name not listed fails here, so each new board variant needs its
                    // own case.
                    default:
                        throw new NotSupportedException(Info.Name + " handler is missing in AD9694Board!");
                }
            }
        }
        #endregion
    }
}
