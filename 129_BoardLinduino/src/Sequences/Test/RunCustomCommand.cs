/*
 * Test sequence that sends the "PZ" command twice through the "LinduinoCustomCommand" handler. The
 * first time it goes as raw bytes, with two bytes written and two read; the second time it goes as
 * a text command that reads one line. The same helper checks each result.
 */
using System.Text;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.LinduinoSupport;
using DortaTor.Csa.Hardware.LinduinoSupport.Protocol;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    public class RunCustomCommand : DeviceSequenceTransaction
    {
        protected override void DoInvoke ()
        {
            var watcher = Context.LookupHandler("LinduinoCustomCommand");
            watcher.TryConfigure<IGenericWriteReadHandler>(
                rw => rw.ReadCount = 2,
                rw => rw.WriteCount = 2,
                rw => rw.WriteBytes = Encoding.ASCII.GetBytes("PZ")
            );
            TransactionManager.ExecuteTransaction(watcher);
            watcher.TryThrow();
            CheckResult(watcher);

            // A fresh handler is looked up for the text form rather than reusing the one already
            // configured with byte counts.
            watcher = Context.LookupHandler("LinduinoCustomCommand");
            watcher.TryConfigure<ITextCustomCommandHandler>(
                th => th.TextCommand = "PZ",
                th => th.ReadLineCount = 1
            );
            TransactionManager.ExecuteTransaction(watcher);
            watcher.TryThrow();
            CheckResult(watcher);

        }

        /// <summary>
        /// Requires the handler to give both a string result and a byte[] result, each equal to
        /// "P\n". The byte form is decoded as ASCII, so the two bytes 'P' and newline pass.
        /// </summary>
        private static void CheckResult (ProtocolHandler handler)
        {
            var args = new LinduinoHardwareExceptionArgs();
            string lineResult;
            if (!handler.TryGetResult(out lineResult) || lineResult != "P\n")
                throw new Exception<HardwareExceptionArgs>(args, "Could not get Custom Command String Result or unexpected result!");
            byte[] readBytes;
            if (!handler.TryGetResult(out readBytes))
                throw new Exception<HardwareExceptionArgs>(args, "Could not get Custom Command byte[] Result");
            lineResult = Encoding.ASCII.GetString(readBytes);
            if (lineResult != "P\n")
                throw new Exception<HardwareExceptionArgs>(args, "Result '" + lineResult + "' was not the expected string");
        }
    }
}
