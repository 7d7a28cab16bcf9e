/*
 * Test sequence that runs the firmware-check handler with an expected version string and throws
 * unless the check reports a match.
 */
using System;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.LinduinoSupport;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("CheckFirmware")]
    public class CheckFirmware : DeviceSequenceTransaction
    {
        protected override void DoInvoke ()
        {
            var hasVersion = false;
            var fwc = Context.LookupHandler(StandardHandlerId.FirmwareCheck);
            fwc.TryConfigure<IFirmwareCheckHandler>(w => w.Version = "USBSPI,PIC,02,01,DC,DC590,----------------------");
            TransactionManager.ExecuteTransaction(fwc);
            // Any error recorded during execution surfaces here first; if the result is missing or
            // false, control falls through to the generic exception below.
            fwc.TryThrow();
            if (TransactionExtensions.TryGetResult(fwc, out hasVersion) && hasVersion) return;
            throw new Exception("Expected to get a matching firmware version!");
        }
    }
}
