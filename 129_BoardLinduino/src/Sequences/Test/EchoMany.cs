/*
 * Test sequence that echoes text through the controller's serial port ten times and throws if a
 * returned line differs from what was sent. It resolves the controller, locks it for the whole
 * exchange and gets its serial port provider. Each round writes the test string between
 * single-letter markers and reads one line back. The lock is released in finally, even when a
 * round fails.
 */
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.LinduinoSupport;
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("EchoMany")]
    public class EchoMany : DeviceSequenceTransaction
    {
        static readonly string[] TestChars = "abcdefghijklmnopqrstuvwxyz".ToCharArray().Select(c => c.ToString()).ToArray();
        static readonly string[] Excluded = new[] { "t", "u", "w", "v" };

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
                // The code writes t, u and v as separate markers around the payload, so t, u, v
                // and w are kept out of it. That leaves the 22 letters a–s, x, y and z for the
                // echoed line to match.
                var testString = string.Concat(TestChars.Where(c => !Excluded.Contains(c)));
                for (var i = 0; i < 10; i++)
                {
                    serialPortProvider.Port.Write("t");
                    serialPortProvider.Port.Write(testString);
                    serialPortProvider.Port.Write("u");
                    serialPortProvider.Port.Write("vZ");
                    var actual = serialPortProvider.Port.ReadLine();
                    // Ordinal comparison; the attempt index i in the message tells which of the 10
                    // rounds (0–9) failed.
                    if (!actual.EqualsOrdinal(testString))
                        throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs { }, string.Format("On attempt {0}, actual returned string does not equal test string.\n\t{1}\n\t{2}", i, actual, testString));
                }
            }
            finally
            {
                controller.Unlock();
            }
        }
    }
}
