/*
 * Runs a sequence, registered under the context name OverrideTimeoutTest, that checks a scoped
 * timeout override on the controller's transport settings. It resolves and locks the controller,
 * then fetches the transport settings and the SPI write-read handler and configures a large
 * transfer. It confirms MilliTimeout is null before the 10,000 ms override, runs the transfer
 * inside the override, and confirms the value is null again afterwards. The finally block logs the
 * elapsed time and releases the lock whether or not a check throws.
 */
using System.Diagnostics;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

namespace Board.CsaControllers.Sequences
{
    [ContextName("OverrideTimeoutTest")]
    public class OverrideTimeoutTestSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            IEvalConnector con0;
            IController controller = this.Context.ResolveController(null, out con0);

            var stopwatch = Stopwatch.StartNew();

            // Lock is taken before the try, so Unlock in finally pairs with a lock that succeeded.
            controller.Lock();

            try
            {
                ITransportSettings trans;
                if (!controller.TryGetInterface<ITransportSettings>(out trans))
                {
                    throw new System.InvalidOperationException("Could not resolve ITransportSettings");
                }
                ProtocolHandler spiWriter;
                if (!this.Context.TryLookupHandler(StandardHandlerId.SpiWriteRead, out spiWriter))
                {
                    throw new System.InvalidOperationException("Could not resolve ISpiWriteReadHandler");
                }

                // 2 * 1024 * 1024 gives 2,097,152. That number is the length of the zero-filled
                // write buffer in bytes and both the write and read word counts, at 8 bits per
                // read word.
                int wordCount = 2 * 1024 * 1024;

                spiWriter.TryConfigure<ISpiWriteReadHandler>(
                    h => h.SerialClockHz = 2000000,
                    h => h.ThreeWire = false,
                    h => h.HalfDuplex = false,
                    h => h.BitsPerReadWord = 8,
                    h => h.WriteBytes = new byte[wordCount],
                    h => h.WriteWordCount = wordCount,
                    h => h.ReadWordCount = wordCount);

                // check for default timeout
                if (trans.MilliTimeout != null)
                {
                    throw new System.InvalidOperationException("Unexpected timeout value!");
                }

                // Override timeout
                using (trans.WithTimeout(10000))
                {
                    TransactionManager.ExecuteTransaction(spiWriter);
                    spiWriter.TryThrow();
                }

                // check returned to default timeout
                if (trans.MilliTimeout != null)
                {
                    throw new System.InvalidOperationException("Unexpected timeout value!");
                }
            }
            finally
            {
                var TotalTime = stopwatch.Elapsed.TotalMilliseconds;
                TraceLogger.WriteLine(string.Format("Time to wait: {0:F3}ms", TotalTime));
                controller.Unlock();
            }
        }
    }
}
