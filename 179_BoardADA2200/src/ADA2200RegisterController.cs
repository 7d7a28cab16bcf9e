/*
 * Decorates another register controller so that each register read or write is preceded by one
 * GPIO write and followed by another, even if the transfer throws. Parent and Access pass straight
 * through to the wrapped controller, and its AccessChanged event is re-raised with this object as
 * sender. The GPIO handler is looked up through Parent on first use and then kept, so Parent must
 * be set before the first transfer. Dispose detaches from the wrapped controller's event.
 */
namespace Board.ADA2200
{
    using DortaTor.Csa;
    using DortaTor.Csa.Classes;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Numerics;

    /// <summary>
    /// Communication for the ADA2200
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Grouping properties by interface.")]
    public sealed class ADA2200RegisterController : IRegisterController
    {
        private readonly IRegisterController decoratedController;

        /// <summary>
        /// Null until the first EnableSpiBus call; after that the same handler object is
        /// reconfigured and reused by both bus methods.
        /// </summary>
        private ProtocolHandler gpioWriter;

        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ADA2200RegisterController"/>
        /// </summary>
        /// <param name="toDecorate">Register Controller</param>
        public ADA2200RegisterController(IRegisterController toDecorate)
        {
            ExceptionHelpers.AssertParameterNotNull(toDecorate, "toDecorate");
            this.decoratedController = toDecorate;
            // Kept for this object's lifetime; Dispose removes it so the wrapped controller no
            // longer refers to this object.
            this.decoratedController.AccessChanged += OnAccessChanged;
        }

        /// <inheritdoc/>
        public IObjectNode Parent
        {
            get
            {
                return this.decoratedController.Parent;
            }

            set
            {
                this.decoratedController.Parent = value;
            }
        }

        /// <summary>
        /// Read register values
        /// </summary>
        /// <param name="registers">Registers to Read</param>
        /// <returns>Array of values</returns>
        public BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            // Called outside the try, so a failure while enabling skips DisableSpiBus. Once
            // enabling succeeds, the finally block runs the disable step even if the read throws.
            this.EnableSpiBus();

            try
            {
                return this.decoratedController.ReadRegisters(registers);
            }
            finally
            {
                this.DisableSpiBus();
            }
        }

        /// <summary>
        /// Write register values
        /// </summary>
        /// <param name="registers">Registers to Write</param>
        public void WriteRegisters(params IRegister[] registers)
        {
            this.EnableSpiBus();

            try
            {
                this.decoratedController.WriteRegisters(registers);
            }
            finally
            {
                this.DisableSpiBus();
            }
        }

        /// <summary>
        /// EventArgs indicating when a device controllers access has changed
        /// </summary>
        public event EventHandler AccessChanged;

        /// <inheritdoc/>
        public DeviceControllerAccess Access
        {
            get
            {
                return this.decoratedController.Access;
            }
        }

        /// <summary>
        /// Dispose the register controller
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                // The disposed flag makes a second Dispose call skip the unsubscribe, and the
                // finally block sets it even if removing the handler throws.
                if (disposing && !this.disposed)
                {
                    this.decoratedController.AccessChanged -= OnAccessChanged;
                }
            }
            finally
            {
                this.disposed = true;
            }
        }

        private void OnAccessChanged(object sender, EventArgs e)
        {
            e.Raise(this, ref this.AccessChanged);
        }

        private void EnableSpiBus()
        {
            if (this.gpioWriter == null)
            {
                // Resolved through Parent, which comes from the wrapped controller.
                this.gpioWriter = this.Parent.LookupHandler(StandardHandlerId.GpioWrite, null);
                this.gpioWriter.TryConfigure<IGpioWriteHandler>(gpio => gpio.Toggle = false, gpio => gpio.PortMask = 0x0A, gpio => gpio.Data = 0x08);
            }

            TransactionManager.ExecuteTransaction(this.gpioWriter);
            this.gpioWriter.TryThrow();
        }

        private void DisableSpiBus()
        {
            // Reconfigures the shared handler in toggle mode with mask 0x08 before running it,
            // whereas the first lookup set mask 0x0A with toggle off.
            this.gpioWriter.TryConfigure<IGpioWriteHandler>(gpio => gpio.Toggle = true, gpio => gpio.PortMask = 0x08, gpio => gpio.Data = 0x08);
            TransactionManager.ExecuteTransaction(this.gpioWriter);
            this.gpioWriter.TryThrow();
        }
    }
}
