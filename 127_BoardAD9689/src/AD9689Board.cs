using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;

namespace Board.AD9689
{
    /// <summary>
    /// Board implementation for AD9689
    /// </summary>
    public class AD9689Board : BoardBase
    {
        private ControllerBoardBase subscribedController;

        /// <summary>
        /// Initializes a new instance of the <see cref="AD9689Board"/> class.
        /// </summary>
        /// <param name="chipFactory">Chip factory.</param>
        public AD9689Board(IChipFactory chipFactory)
            : base(chipFactory)
        {
        }

        /// <summary>
        /// Method called when the connection to a controller board is changed.
        /// </summary>
        /// <param name="local">This instance.</param>
        /// <param name="connected">Connected instance.</param>
        protected override void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
        {
            // Only the first controller among the parent's children is watched; with none present,
            // no handler is attached and the chip is never bound.
            ControllerBoardBase controller = this.Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (this.subscribedController != null)
            {
                this.subscribedController.CollectionChanged -= this.OnControllerCollectionChanged;
            }

            this.subscribedController = controller;
            if (controller != null)
            {
                // Only one subscription is kept, on the current controller board.
                controller.CollectionChanged += this.OnControllerCollectionChanged;
            }

            base.OnConnectionChanged(local, connected);
        }

        /// <summary>
        /// Controller collection was changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void OnControllerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Get controller
            ControllerBoardBase controller = null;
            // The parent can be gone by the time the controller's collection raises the event, so
            // it is checked here.
            if (this.Parent != null)
            {
                controller = this.Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            }

            // Update AD9689 chip with FPGA name
            if (controller != null)
            {
                IBindableChip chip = this.Children.OfType<IBindableChip>().FirstOrDefault();
                // The chip itself is excluded so that it is never bound to itself when it also
                // appears among the controller's devices.
                ChipBase chipDev = controller.ChildDevices.OfType<ChipBase>().FirstOrDefault(c => c != chip);

                if ((chipDev != null) && (chip != null))
                {
                    chip.Bind(chipDev);

                    // Update FPGA image the AD was bound against
                    ChipBase chipBase = chip as ChipBase;
                    if (chipBase != null)
                    {
                        ((IDeviceParameter<string>)chipBase.Parameters["virtual-parameter-fpgaName"]).Data = controller.Name;
                        // The speed grade is the trailing run of digits in the component id; for
                        // an id ending in "-1000" this gives 1000. With no trailing digits the
                        // parameter keeps its previous value.
                        Match match = Regex.Matches(this.Info.ComponentId, @"\d+$").Cast<Match>().FirstOrDefault();
                        int num;
                        if (match != null && int.TryParse(match.Value, out num))
                        {
                            ((IDeviceParameter<int>)chipBase.Parameters["virtual-parameter-speedGrade"]).Data = num;
                        }
                    }
                }
            }
        }
    }
}
