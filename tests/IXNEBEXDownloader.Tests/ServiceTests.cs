/*
 * Tests the service's loopback test against a fake controller whose JESD204 Tx and Rx sides meet
 * through test fields. DownloadVector stores the chunked samples in sent. ReadCapture hands them
 * back through wire and returns timeOut. Every property setter is logged into set.
 * Form1.ConnectedControllers is static, so the class joins the "ConnectedControllers" collection
 * and clears the list before and after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common.VectorChunker;
using Xunit;

namespace IXNEBEXDownloader.Tests
{
    /// <summary>
    /// IXNEBEXService drives the first connected controller; the program hosts it over net.tcp on
    /// this machine.
    /// </summary>
    [Collection("ConnectedControllers")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Keys such as "Tx.L" map to the last value assigned to that property.
        /// </summary>
        private readonly Dictionary<string, object> set = new Dictionary<string, object>();
        private ushort[][] sent;
        /// <summary>
        /// Passes the data through unchanged by default; a test swaps it to corrupt a sample.
        /// </summary>
        private Func<ushort[][], ushort[][]> wire = data => data;
        /// <summary>
        /// ReadCapture's return value; the test expects "capture read time out" when it is true.
        /// </summary>
        private bool timeOut;

        public ServiceTests()
        {
            Form1.ConnectedControllers.Clear();
        }

        public void Dispose()
        {
            Form1.ConnectedControllers.Clear();
        }

        /// <summary>
        /// A controller whose Tx lanes are looped back to Rx: what is downloaded on Tx is what a
        /// capture on Rx reads, passed through the wire.
        /// </summary>
        private void ConnectLoopedBackController()
        {
            IJESD204CoreInterfaceTx tx = Fake.Of<IJESD204CoreInterfaceTx>((name, args) =>
            {
                // Two converters, so the service sends two sample arrays.
                if (name == "get_M") return 2;
                if (name.StartsWith("set_")) set["Tx." + name.Substring(4)] = args[0];
                if (name == "DownloadVector")
                {
                    sent = ((IVectorChunker[])args[0]).Select(c =>
                    {
                        // Each chunker is initialised with its full sample count and read as one
                        // chunk, and each sample is cast to ushort.
                        c.Init(c.NumSamples);
                        return c.GetChunk().Select(x => (ushort)x).ToArray();
                    }).ToArray();
                }
                return null;
            });
            IJESD204CoreInterfaceRx rx = Fake.Of<IJESD204CoreInterfaceRx>((name, args) =>
            {
                if (name.StartsWith("set_")) set["Rx." + name.Substring(4)] = args[0];
                if (name == "ReadCapture")
                {
                    // args[1] holds the sample count as a uint and args[3] is the out parameter.
                    // Fake's ReturnMessage hands the changed argument array back, so the caller
                    // receives each converter's sent samples cut to that count.
                    args[3] = wire(sent.Select(a => a.Take((int)(uint)args[1]).ToArray()).ToArray());
                    return timeOut;
                }
                return null;
            });
            // SyncClocks answers true; every other call returns its default.
            IJESD204CoreInterfaceClocks clocks = Fake.Of<IJESD204CoreInterfaceClocks>((name, args) => name == "SyncClocks" ? (object)true : null);
            IJESD204Core core = Fake.Of<IJESD204Core>((name, args) =>
                name == "get_Tx" ? tx : name == "get_Rx" ? rx : name == "get_Clocks" ? (object)clocks : null);
            IControllerDevice device = Fake.Of<IControllerDevice>((name, args) => name == "get_ConverterInterface" ? core : null);
            // The controller has only its device set, and the service drives the first entry of
            // the list.
            Form1.ConnectedControllers.Add(new ConnectedController { Device = device });
        }

        [Fact]
        public void LoopBackTestPassesWhenRxReadsWhatTxSent()
        {
            ConnectLoopedBackController();

            // 4 is the lane count, which the setters record as L on both sides.
            string result = new IXNEBEXService().LoopBackTest(4);

            Assert.StartsWith("PASS", result);
            Assert.Equal(4, set["Tx.L"]);
            Assert.Equal(4, set["Rx.L"]);
            // One sent array per converter, matching M of 2.
            Assert.Equal(2, sent.Length);
        }

        [Fact]
        public void LoopBackTestNamesTheFirstWrongSample()
        {
            ConnectLoopedBackController();
            // The expected text shows that the service put 8 at converter 1, sample 7, which the
            // wire now turns into 0.
            wire = data => { data[1][7] = 0; return data; };

            Assert.Equal("FAIL: converter 1 sample 7: sent 8, received 0.", new IXNEBEXService().LoopBackTest(2));
        }

        [Fact]
        public void LoopBackTestReportsTimeOutsAndBadInputAsText()
        {
            // With an empty controller list the service answers with text instead of throwing.
            Assert.Equal("FAIL: no IXNEBEX device connected.", new IXNEBEXService().LoopBackTest(4));

            ConnectLoopedBackController();
            // A lane count of zero is rejected as text, even with a controller present.
            Assert.Equal("FAIL: invalid lane count 0.", new IXNEBEXService().LoopBackTest(0));

            timeOut = true;
            Assert.Equal("FAIL: capture read time out.", new IXNEBEXService().LoopBackTest(4));
        }

        [Fact]
        public void HostedServiceAnswersOverNetTcpAndAnAddressInUseIsLeftAlone()
        {
            // Port 0 lets the system pick a free port. The listener is stopped so the host can
            // bind to that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "net.tcp://127.0.0.1:" + port + "/IXNEBEX";

            // A null address yields no host.
            Assert.Null(Program.OpenServiceHost(null));
            ServiceHost host = Program.OpenServiceHost(address);
            Assert.NotNull(host);
            try
            {
                // Opening the same address a second time returns null instead of throwing.
                Assert.Null(Program.OpenServiceHost(address));

                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                using (ChannelFactory<IDPGService> factory = new ChannelFactory<IDPGService>(binding, address + "/DPG"))
                {
                    // No controller is connected, so the call over net.tcp returns the same text
                    // as a direct call.
                    Assert.Equal("FAIL: no IXNEBEX device connected.", factory.CreateChannel().LoopBackTest(4));
                }
            }
            finally
            {
                // Abort closes the host at once, without waiting for open sessions to end.
                host.Abort();
            }
        }
    }
}
