/*
 * Test sequence that checks a forced firmware load resets the board. Under the controller lock it
 * sends a framed test pattern and a "PZ" command over the serial port. It then runs the
 * firmware-load handler with ForceReload set, sends "vZ" and reads a line back. If that line still
 * equals the pattern, the board was not reset and an exception is thrown.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.LinduinoSupport;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("LoadFirmware")]
    public class LoadFirmware : DeviceSequenceTransaction
    {
        const string TestPattern = "abababab";
        protected override void DoInvoke ()
        {
            IEvalConnector connector;
            var controller = Context.ResolveController(null, out connector);
            if (controller == null)
                throw new System.InvalidOperationException();
            controller.Lock(1000);
            try
            {
                ISerialPortProvider serialPortProvider;
                if (!controller.TryGetInterface(out serialPortProvider))
                    throw new System.InvalidOperationException();
                serialPortProvider.Port.Write("t");
                serialPortProvider.Port.Write(TestPattern);
                serialPortProvider.Port.Write("u");
                serialPortProvider.Port.Write("PZ");
                // The reply to "PZ" is read and discarded so it is not taken as the reply to the
                // later "vZ".
                serialPortProvider.Port.ReadLine();
                var loader = Context.LookupHandler(StandardHandlerId.FirmwareLoad);
                loader.TryConfigure<IFirmwareLoadHandler>(w => w.ForceReload = true);
                TransactionManager.ExecuteTransaction(loader);
                loader.TryThrow();
                serialPortProvider.Port.Write("vZ");
                var firmwareName = serialPortProvider.Port.ReadLine();
                // The true argument is passed to the pattern comparison; any reply other than the
                // pattern counts as success.
                if (TestPattern.EqualsOrdinal(firmwareName, true))
                    throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "Load Firmware did not fail but Linduino has not been reset!");
            }
            finally
            {
                controller.Unlock();
            }
        }
    }
}
