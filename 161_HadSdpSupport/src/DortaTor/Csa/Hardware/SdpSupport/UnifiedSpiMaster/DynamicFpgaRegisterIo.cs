/*
 * Forwards register reads and writes to an FPGA register driver that is built lazily from a
 * controller and rebuilt whenever the controller instance changes. Either a fixed controller is
 * given, or a service finder is refreshed before every access so that a replaced controller is
 * picked up. Each DoReadRegisters or DoWriteRegisters call first runs CheckRegisterIo, which keeps
 * the cached driver while the controller reference stays the same. The register width picks the
 * factory method: 8 bits uses Create and 16 bits uses CreateHad.
 */
using System;

using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UnifiedSpiMaster;
using DortaTor.Csa.Interfaces;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    public class DynamicFpgaRegisterIo: FpgaRegisterIoBase
    {
        #region private members
        /// <summary>
        /// Cached driver; null until the first access, and cleared when the finder resolves no
        /// controller.
        /// </summary>
        private IFpgaRegisterIo fpgaRegisterIo;
        /// <summary>
        /// Null when built with a fixed controller, which turns off the lookup on each access.
        /// </summary>
        private readonly IServiceFinder<IController> controllerServiceFinder;
        private IController controller;
        #endregion private members


        #region constructors
        public DynamicFpgaRegisterIo(int registerWidth, IServiceFinder<IController> serviceFinder) : base(16, registerWidth)
        {
            // Only 8 and 16 are accepted, matching the two factory paths in CheckRegisterIo.
            if ((registerWidth != 16) && (registerWidth != 8))
                throw new ArgumentException("Unsupported register width!", nameof(registerWidth));

            this.controllerServiceFinder = serviceFinder;
        }

        public DynamicFpgaRegisterIo(int registerWidth, IController controller) : base(16, registerWidth)
        {
            if ((registerWidth != 16) && (registerWidth != 8))
                throw new ArgumentException("Unsupported register width!", nameof(registerWidth));

            this.controllerServiceFinder = null;
            this.controller = controller;
        }
        #endregion constructors

        protected override void DoWriteRegisters(int[] addresses, uint[] data)
        {
            this.CheckRegisterIo();
            this.fpgaRegisterIo.WriteRegisters(addresses, data);
        }

        protected override uint[] DoReadRegisters(int[] addresses)
        {
            this.CheckRegisterIo();
            return this.fpgaRegisterIo.ReadRegisters(addresses);
        }

        #region private methods
        private void CheckRegisterIo()
        {
            // Starts from the current controller so that, without a finder, the fixed one is
            // reused.
            var newController = this.controller;
            if (this.controllerServiceFinder != null)
            {
                this.controllerServiceFinder.Refresh();
                newController = this.controllerServiceFinder.Service;
                if (newController == null)
                {
                    // Both cached fields are cleared so that a later call, once a controller is
                    // found again, builds a new driver instead of reusing one tied to the lost
                    // controller.
                    this.fpgaRegisterIo = null;
                    this.controller = null;
                    throw new InvalidOperationException("Could not resolve a controller!");
                }
            }

            // Compared by reference, so an equal but distinct controller object still triggers a
            // rebuild.
            if (ReferenceEquals(this.controller, newController) && (this.fpgaRegisterIo != null))
                return; // all good!

            this.controller = newController;

            // Lock is taken before the try, so Unlock in the finally only runs once the lock is
            // held, and the factory call runs while the controller is locked.
            this.controller.Lock(1000);
            try
            {
                if (this.RegisterWidth == 8)
                    this.fpgaRegisterIo = FpgaIoFactory.Create(this.controller);
                else if (this.RegisterWidth == 16)
                    this.fpgaRegisterIo = FpgaIoFactory.CreateHad(this.controller);
                else
                    throw new InvalidOperationException($"Unsupported Register Width Selected!");
            }
            finally
            {
                this.controller.Unlock();
            }

        }
        #endregion private methods
    }

}
