/*
 * Wraps a real register controller and decides, for each call, whether register traffic reaches it
 * or stays in an in-memory MockRegisterController. Access is recomputed on every read, from the
 * parent's resolved controllers and the real controller's own Access. It is also recomputed
 * whenever the real controller raises AccessChanged. While Access is None, plain reads and writes
 * go to the mock and extended operations are refused. Otherwise calls are forwarded, and extended
 * ones only when the real controller also implements IExtendedRegisterController.
 */
namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    using System;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa.Evaluation.Chips.Extensions;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using Hardware;
    using Hardware.Interfaces;
    using Objects;

    /// <summary>
    /// <para>
    /// Class internally used to wrap a real device register controllers.
    /// </para>
    /// </summary>
    public sealed class VirtualRegisterController : IExtendedRegisterController
    {
        #region Private Fields

        /// <summary>
        /// Stands in for the hardware while Access is None, and its history is cleared each time
        /// Access becomes None.
        /// </summary>
        private readonly MockRegisterController mockController = new MockRegisterController();
        private bool disposed;
        private IRegisterController realController;
        /// <summary>
        /// The real controller cast to the extended interface, or null when it does not implement
        /// it; every extended member checks for null.
        /// </summary>
        private IExtendedRegisterController extController;
        private DeviceControllerAccess access;

        #endregion

        #region Construct

        public VirtualRegisterController(IRegisterController realController)
        {
            Exceptions.ExceptionHelpers.AssertParameterNotNull(realController, "realController");
            this.realController = realController;
            this.extController = realController as IExtendedRegisterController;
            // Keeps this wrapper's Access in step with the real controller; Dispose removes the
            // handler.
            this.realController.AccessChanged += HandleAccessChanged;
        }

        #endregion

        #region Public Events

        public event EventHandler AccessChanged;

        #endregion

        #region Public Properties
        public DeviceControllerAccess Access
        {
            get
            {
                // Each read re-evaluates access, so reading this property can change its value and
                // raise AccessChanged.
                this.CheckAccess();
                return access;
            }

            private set
            {
                // The event fires only on an actual change, so repeated CheckAccess calls that
                // reach the same result raise nothing.
                if (access != value)
                {
                    EventArgs args = new EventArgs();
                    access = value;
                    if (access == DeviceControllerAccess.None)
                    {
                        mockController.ClearHistory();
                    }
                    args.Raise(this, ref AccessChanged);
                }
            }
        }

        public IObjectNode Parent
        {
            get { return realController.Parent; }

            set { realController.Parent = value; }
        }

        public bool CanReadExtended
        {
            get
            {
                // These capability members return false, or 0 for MaxBlockByteCount, whenever
                // access is None or the real controller lacks the extended interface.
                if (this.Access == DeviceControllerAccess.None || 
                    this.extController == null)
                {
                    return false;
                }

                return extController.CanReadExtended;
            }
        }

        public bool CanWriteExtended
        {
            get
            {
                if (this.Access == DeviceControllerAccess.None || 
                    this.extController == null)
                {
                    return false;
                }

                return extController.CanWriteExtended;
            }
        }

        public int MaxBlockByteCount
        {
            get
            {
                if (this.Access == DeviceControllerAccess.None || 
                    this.extController == null)
                {
                    return 0;
                }

                return extController.MaxBlockByteCount;
            }
        }
        #endregion

        #region Public Methods

        public BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            // Reading Access re-resolves the parent's controllers on each call before choosing
            // between the mock and the real controller.
            if (Access == DeviceControllerAccess.None)
            {
                return this.mockController.ReadRegisters(registers);
            }
            else
            {
                return this.realController.ReadRegisters(registers);
            }
        }

        public BigInteger[] ReadExtended(params IRegister[] registers)
        {
            if (Access == DeviceControllerAccess.None || 
                this.extController == null)
            {
                throw new InvalidOperationException("Extended read mode is not supported");
            }
            else
            {
                return this.extController.ReadExtended(registers);
            }
        }

        public void WriteRegisters(params IRegister[] registers)
        {
            if (Access == DeviceControllerAccess.None)
            {
                this.mockController.WriteRegisters(registers);
            }
            else
            {
                this.realController.WriteRegisters(registers);
            }
        }

        public void WriteExtended(params IRegister[] registers)
        {
            if (Access == DeviceControllerAccess.None || 
                this.extController == null)
            {
                throw new InvalidOperationException("Extended write mode is not supported");
            }
            else
            {
                this.extController.WriteExtended(registers);
            }
        }
       
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private Methods
        private void Dispose(bool disposing)
        {
            try
            {
                // The disposed flag is set in finally, so a second Dispose call does nothing.
                if (disposing && !this.disposed)
                {
                    realController.AccessChanged -= this.HandleAccessChanged;
                    this.realController = null;
                    this.extController = null;
                }
            }
            finally
            {
                this.disposed = true;
            }
        }
        private void CheckAccess()
        {
            var ctrls = this.Parent.ResolveControllers(null);
            if (!realController.IsVirtualRegistersSupported())
            {
                // Unless the real controller's type carries VirtualRegistersSupportedAttribute,
                // access is None when the parent resolves no controllers or only controllers of
                // the Virtual attachment category. For example, two Virtual controllers give None,
                // while a single controller of another category falls through to the real
                // controller's Access.
                if (!ctrls.Any() || ctrls.All(c => c.Key.AttachmentCategory == Hardware.Enumerations.ControllerAttachmentCategory.Virtual))
                {
                    Access = DeviceControllerAccess.None;
                    return;
                }
            }

            this.Access = realController.Access;
        }

        private void HandleAccessChanged(object sender, EventArgs e)
        {
            this.CheckAccess();
        }
        #endregion
    }    
}
