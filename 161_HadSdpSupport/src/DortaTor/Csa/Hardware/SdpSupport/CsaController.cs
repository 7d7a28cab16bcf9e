using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1;
using sdpApi1.Descriptor;
using sdpApi1.Enum;
using sdpApi1.Exceptions;
using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport
{
    /// <summary>
    /// <see cref="IController"/> for an SDP controller board on USB. Its protocol handlers are the
    /// ones registered under "CsaController."; its peripherals (the FPGA, the board itself and its
    /// system description) are handed out through <see cref="TryGetInterface{T}"/>.
    /// </summary>
    public sealed class CsaController : IController, ISdpSystemDescriptorProvider
    {
        private readonly object syncObj = new object();
        private readonly SdpBase sdp;
        private readonly StandardTransportSettings transportSettings = new StandardTransportSettings();
        private IEvalSystemInfo systemInfo;
        private IFpga fpga;
        private int lockCnt;

        internal CsaController(SdpBase sdp, ITransactionBroker broker)
        {
            this.sdp = sdp;
            this.HardwareId = sdp.DeviceInstancePath;
            this.systemInfo = SdpSystemInfoBuilder.BuildSystemInfo(sdp);
            this.ControllerComponentInfo = this.systemInfo.Components.First().Info;
            this.ProtocolHandlerManager = new ProtocolHandlerManager(this, "CsaController", broker, HandlerNames);
        }

        /// <summary>
        /// The controller handlers that the capture boards' sequences run by id, with the handler that serves each id
        /// (registered under "CsaController." and the id by SdpHardwareInstaller).
        /// </summary>
        public static readonly IReadOnlyDictionary<StandardHandlerId, Type> BoardHandlers = new Dictionary<StandardHandlerId, Type>
        {
            [StandardHandlerId.ResetController] = typeof(Protocol.CsaControllerResetHandler),
            [StandardHandlerId.ControllerRecycle] = typeof(Protocol.CsaControllerResetHandler),
            [StandardHandlerId.ControllerReset] = typeof(Protocol.CsaControllerResetHandler),
            [StandardHandlerId.FpgaReset] = typeof(Protocol.CsaControllerResetHandler),
            [StandardHandlerId.FpgaMemoryMapReload] = typeof(Protocol.CsaControllerResetHandler),
            [StandardHandlerId.FpgaCheck] = typeof(Protocol.CsaFpgaCheckHandler),
            [StandardHandlerId.FpgaMemoryMapCheck] = typeof(Protocol.CsaFpgaCheckHandler),
            [StandardHandlerId.ConnectionCheck] = typeof(Protocol.CsaControllerCheckHandler),
            [StandardHandlerId.ControllerPowerCheck] = typeof(Protocol.CsaControllerCheckHandler),
            [StandardHandlerId.HardwareDetection] = typeof(Protocol.CsaControllerCheckHandler),
            [StandardHandlerId.DetectHardware] = typeof(Protocol.CsaControllerCheckHandler),
        };

        /// <summary>
        /// The handlers registered under "CsaController." (SdpHardwareInstaller), by the names they are looked up under.
        /// </summary>
        private static readonly string[] HandlerNames = new[]
        {
            typeof(Protocol.CsaFirmwareCheckHandler), typeof(Protocol.CsaFirmwareLoadHandler), typeof(Protocol.CsaFpgaImageHandler),
            typeof(Protocol.CsaFpgaCheckHandler), typeof(Protocol.CsaSpiWriteHandler), typeof(Protocol.CsaSpiReadHandler),
            typeof(Protocol.CsaSpiWriteReadHandler), typeof(Protocol.CsaGpioDirectionHandler), typeof(Protocol.CsaGpioWriteHandler),
            typeof(Protocol.CsaGpioReadHandler), typeof(Protocol.CsaCustomCommandHandler), typeof(Protocol.CsaFpgaWriteReadHandler)
        }.Select(t => t.ComponentName()).Concat(BoardHandlers.Keys.Select(id => id.AsIdString())).ToArray();

        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        public event EventHandler SystemInfoChanged;

        public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Usb;

        public ControllerAttachmentState AttachmentState { get; private set; } = ControllerAttachmentState.Attached;

        public IComponentInfo ControllerComponentInfo { get; private set; }

        public string HardwareId { get; }

        public IProtocolHandlerManager ProtocolHandlerManager { get; }

        public IOperationMonitor Status { get; } = new SimpleOperationMonitor();

        public IEvalSystemComparer SystemComparer { get; } = new SimpleEvalSystemComparer();

        public IEvalSystemInfo SystemInfo
        {
            get { lock (this.syncObj) return this.systemInfo; }
        }

        public SystemDesc Descriptor => this.sdp.SystemDescription;

        public bool IsHidden => false;

        public bool IsLocked
        {
            get { lock (this.syncObj) return this.lockCnt > 0; }
        }

        public int DefaultMilliTimeout { get; set; } = 1000;

        public void Identify()
        {
            this.Lock(100);
            try
            {
                this.sdp.flashLed1();
            }
            finally
            {
                this.Unlock();
            }
        }

        public void Lock()
        {
            this.Lock(this.DefaultMilliTimeout);
        }

        /// <summary>
        /// Only the outermost lock takes the board; nested locks count up.
        /// </summary>
        public void Lock(int milliTimeout)
        {
            lock (this.syncObj)
            {
                if (this.lockCnt == 0 && !this.sdp.Lock(milliTimeout))
                    throw this.Status.PostOperationException(new TimeoutException("Timed out waiting for device lock"), "Timed out waiting for device lock");

                ++this.lockCnt;
            }
        }

        public void Unlock()
        {
            lock (this.syncObj)
            {
                if (this.lockCnt == 0)
                    return;

                if (--this.lockCnt == 0)
                    this.sdp.Unlock();
            }
        }

        public void RefreshSystemInfo()
        {
            lock (this.syncObj)
            {
                var info = SdpSystemInfoBuilder.BuildSystemInfo(this.sdp);
                if (this.SystemComparer.IsMatch(info, this.systemInfo))
                    return;

                this.systemInfo = info;
            }

            this.SystemInfoChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hands out the controller's own interfaces, its transport settings (the timeout that its handlers
        /// wait for it), the SDP board, its FPGA, its asynchronous parallel port and an I2C port; a board without an
        /// FPGA gives none.
        /// </summary>
        public bool TryGetInterface<T>(out T target) where T : class
        {
            target = this as T ?? this.sdp as T ?? this.transportSettings as T;
            if (target == null && typeof(T) == typeof(IFpga))
            {
                lock (this.syncObj)
                {
                    try
                    {
                        if (this.fpga == null)
                            this.sdp.newFpga(ref this.fpga);
                    }
                    catch (SdpException)
                    {
                        this.fpga = null;
                    }

                    target = this.fpga as T;
                }
            }
            else if (target == null && typeof(T) == typeof(IAsyncParallel))
            {
                IAsyncParallel port = null;
                try
                {
                    this.sdp.newAsyncParallel(ref port);
                }
                catch (SdpException)
                {
                }

                target = port as T;
            }
            else if (target == null && typeof(T) == typeof(II2c))
            {
                // The caller sets the bus, connector, slave address and clock of the port it gets.
                II2c i2c = null;
                try
                {
                    this.sdp.newI2c(SdpConnector.ANY, 0, 0, 400, this.DefaultMilliTimeout, ref i2c);
                }
                catch (SdpException)
                {
                }

                target = i2c as T;
            }

            return target != null;
        }

        /// <summary>
        /// The SDP board of <paramref name="controller"/>, which an acquired controller (a proxy that hands out
        /// interfaces only) reaches through the controller's descriptor interface.
        /// </summary>
        internal static bool TryGetSdp(IController controller, out SdpBase sdp)
        {
            sdp = controller.TryGetInterface(out ISdpSystemDescriptorProvider provider) ? (provider as CsaController)?.sdp : null;
            return sdp != null;
        }

        internal void Detach()
        {
            lock (this.syncObj)
            {
                this.AttachmentState = ControllerAttachmentState.Detached;
            }

            this.AttachmentStateChanged?.Invoke(this, new AttachmentEventArgs(ControllerAttachmentState.Detached, this));
        }
    }
}
