/*
 * Checks whether the firmware running on a Linduino/Arduino controller reports the expected
 * version. The serial port is taken from the controller's ISerialPortProvider in OnLocked, used by
 * DoProtocolOperation and dropped in OnUnlocking, so the operation relies on running between lock
 * and unlock. The outcome is exposed only through the explicit ITransactionResult<bool>.Result.
 */
using System;

using DortaTor.Csa;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;
using System.IO.Ports;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    [ContextName(typeof(IFirmwareCheckHandler))]
    public class LinduinoFirmwareCheckHandler : ProtocolHandler, IFirmwareCheckHandler
    {
        private bool isMatch = false;


        public LinduinoFirmwareCheckHandler()
        { }

        /// <summary>
        /// ScriptOrder sets this property's position among the scriptable properties, with
        /// ExactMatch and Version after it.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string FirmwarePath
        {
            get;
            set;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ExactMatch
        {
            get;
            set;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public string Version
        {
            get;
            set;
        }

        bool ITransactionResult<bool>.Result { get { return this.isMatch; } }
        private SerialPort Port { get; set; }

        protected override void OnLocked()
        {

            ISerialPortProvider spp;
            // Without a serial port provider the check cannot talk to the controller, so locking
            // fails with a protocol exception.
            if (!Controller.TryGetInterface<ISerialPortProvider>(out spp))
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the Firmware Loader Object");
            }
            Port = spp.Port;
        }
        protected override void DoProtocolOperation()
        {
            // Reset first so a blank Version, a timeout or a mismatch all yield false rather than
            // a previous run's result.
            isMatch = false;
            if (string.IsNullOrWhiteSpace(this.Version))
            {
                return;
            }
            try
            {
                // Lines not ending in P are skipped, and the first one that does is taken as the
                // version reply; the loop ends only on that line or a read timeout.
                this.Port.Write("iPZ");
                string resp = this.Port.ReadLine().Trim().Trim('\0');

                while (!resp.EndsWithOrdinal("P", false))
                {
                    resp = this.Port.ReadLine().Trim().Trim('\0');
                }
                // Removes every trailing P, so 1.2P becomes 1.2 before it is compared with
                // Version.
                resp = resp.TrimEnd("P".ToCharArray());
                if(this.Version.EqualsOrdinal(resp,true))
                {
                    this.isMatch = true;
                }
            }
            catch (TimeoutException)
            {
                TraceLogger.WriteLine("Linduino/Arduino Controller " + this.Controller.HardwareId + " failed to respond to Firmware Check.");
            }
        }

        protected override void CreateValidators()
        { }

        protected override void OnUnlocking()
        {
            this.Port = null;
        }
    }
}
