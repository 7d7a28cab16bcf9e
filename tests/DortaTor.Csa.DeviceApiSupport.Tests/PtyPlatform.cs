using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace DortaTor.Csa.DeviceApiSupport.Tests
{
    /// <summary>
    /// A platform on a serial line: socat joins a pseudo-terminal to a connection to the platform
    /// stand-in, which answers the same framing there as over TCP. Mono opens a port name as a path,
    /// so the pseudo-terminal is linked as "COM{n}" in the current folder and the name that the
    /// settings give ("COM" + port number) opens it.
    /// </summary>
    internal sealed class PtyPlatform : IDisposable
    {
        private readonly Process socat;

        static PtyPlatform()
        {
            // A pseudo-terminal has no modem lines, and Mono's serial port fails on opening when it
            // cannot set DTR/RTS there; the line-signal call answers success instead.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libc.so.6", "getpid");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
        }

        public PtyPlatform(IPEndPoint server)
        {
            this.PortNumber = 100 + Process.GetCurrentProcess().Id % 100;
            this.PortName = "COM" + this.PortNumber;
            this.socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={this.PortName} tcp:{server.Address}:{server.Port}") { UseShellExecute = false });
            var wait = Stopwatch.StartNew();
            while (!File.Exists(this.PortName) && wait.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
            }
        }

        public int PortNumber { get; }

        public string PortName { get; }

        public void Dispose()
        {
            if (!this.socat.HasExited)
            {
                this.socat.Kill();
                this.socat.WaitForExit(2000);
            }

            // A killed socat leaves its link behind.
            File.Delete(this.PortName);
        }

        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);
    }
}
