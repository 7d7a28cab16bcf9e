using System;
using System.IO.Ports;
using System.Numerics;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    /// <summary>
    /// Shared base for GPIO handlers. It holds the port number and pin mask and takes the serial
    /// port while the protocol manager is locked.
    /// </summary>
    public abstract class LinduinoGpioBaseHandler : ProtocolHandler,
                                                    IGpioBaseHandler
    {

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public Int32 Port { get; set; }

        /// <remarks>
        /// Stored in <see cref="BigInteger" /> type because Atmega IC can handle up to 32-bit data value.
        /// This covers both LVCMOS PortD and export PortB
        /// </remarks>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true)]
        public BigInteger PortMask { get; set; }

        /// <summary>
        /// Gets the comm.
        /// </summary>
        protected SerialPort Comm { get; private set; }

        /// <summary>
        /// Called when the protocol manager is locked and opens the required communications Port.
        /// </summary>
        protected override void OnLocked()
        {
            ISerialPortProvider serialPort;
            // If the controller has no ISerialPortProvider, Comm stays null and derived handlers
            // cannot write.
            if (this.Controller.TryGetInterface<ISerialPortProvider>(out serialPort))
            {
                this.Comm = serialPort.Port;
            }
        }

        /// <summary>
        /// Called when the protocol manager is unlocking.
        /// </summary>
        protected override void OnUnlocking()
        {
            this.Comm = null;
        }
    }
}
