/*
 * Drives the device connection pipeline with a recording panel and a hardware plug-in for "LOOP#"
 * paths. Events go into the queue, the processor's thread takes them, the job factory makes each
 * into a job, and the job calls the panel. Each test fills the queue, starts the processor through
 * RunUntil and compares the panel calls in order. xUnit builds a new instance for each test, so
 * the queue, panel and processor are fresh each time, and Dispose stops the processor's thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DortaTor.IXNEBEX.Interfaces;
using IXNEBEXDownloader.DeviceConnections;
using Xunit;

namespace IXNEBEXDownloader.Tests
{
    /// <summary>
    /// Connect and disconnect events go into the queue, the processor's thread turns each into a
    /// job and the job works on the main panel, as Form1 wires them.
    /// </summary>
    public class DeviceConnectionTests : IDisposable
    {
        /// <summary>Records what the jobs ask of the main window.</summary>
        private class Panel : IMainIxnebexPanel
        {
            /// <summary>
            /// Written from the processor's thread and read from the test thread, so every access
            /// locks on the list.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// GetHardwareInterfaces hands out this list itself, so the constructor's plug-in is
            /// what the jobs see.
            /// </summary>
            public readonly List<IHardwareInterface> Interfaces = new List<IHardwareInterface>();

            private void Log(string call)
            {
                lock (Calls) Calls.Add(call);
            }

            public void ShowDevicePanel(IControllerDevice device) { Log("show " + device.FriendlyName); }
            public void RemoveDevicePanel(IControllerDevice device) { Log("remove " + device.FriendlyName); }
            public void RefreshEvalBoards(IControllerDevice device, string path) { Log("refresh " + device.FriendlyName + " " + path); }
            public IEnumerable<IHardwareInterface> GetHardwareInterfaces() { return Interfaces; }
            /// <summary>
            /// The cast succeeds for devices made by Fake.Of, whose CanCastTo answers true for any
            /// type.
            /// </summary>
            public void UpdateFirmware(IFirmwareUpdater device) { Log("update " + ((IControllerDevice)device).FriendlyName); }
        }

        /// <summary>
        /// A hardware plug-in for the paths "LOOP#..."; like the shipped ones it refuses to
        /// register a path twice or to unregister one it does not hold. "LOOP#OLD" needs new firmware.
        /// </summary>
        private class LoopInterface : IHardwareInterface
        {
            /// <summary>
            /// A list of pairs keeps registration order, which is the order GetRegisteredDevices
            /// returns.
            /// </summary>
            private readonly List<KeyValuePair<string, IControllerDevice>> registered = new List<KeyValuePair<string, IControllerDevice>>();

            public string FriendlyName { get { return "Loop"; } }
            public IControllerDevice[] AttachedDevices { get { return GetRegisteredDevices(); } }
            /// <summary>
            /// The paths are ignored and every registered device is returned.
            /// </summary>
            public IControllerDevice[] AttachedDevicesFromPaths(string[] paths) { return AttachedDevices; }
            public IControllerDevice[] GetRegisteredDevices() { return registered.Select(r => r.Value).ToArray(); }
            /// <summary>
            /// Only paths starting with "LOOP#" are claimed, so the USB path in the tests is
            /// refused.
            /// </summary>
            public bool IsSupportedDevice(string path) { return path.StartsWith("LOOP#"); }

            public IControllerDevice RegisterDevice(string path)
            {
                // A second arrival of the same path throws, so its job fails; the failed-jobs test
                // expects that job to be dropped.
                if (registered.Any(r => r.Key == path))
                    throw new Exception("The device " + path + " has already been registered");
                // FriendlyName answers with the path, and UpdateRequired is true only for
                // "LOOP#OLD"; every other member returns its default.
                IControllerDevice device = Fake.Of<IControllerDevice>((name, args) =>
                    name == "get_FriendlyName" ? path : name == "get_UpdateRequired" ? (object)(path == "LOOP#OLD") : null);
                registered.Add(new KeyValuePair<string, IControllerDevice>(path, device));
                return device;
            }

            public IControllerDevice UnregisterDevice(string path)
            {
                // Single throws when the path was never registered, which the departure of
                // "LOOP#9" relies on.
                KeyValuePair<string, IControllerDevice> entry = registered.Single(r => r.Key == path);
                registered.RemoveAll(r => r.Key == path);
                return entry.Value;
            }

            public IControllerDevice UnregisterDevice(IControllerDevice device) { throw new NotSupportedException(); }
        }

        private readonly Panel panel = new Panel();
        private readonly DeviceConnectionEventQueue queue = new DeviceConnectionEventQueue();
        private readonly DeviceConnectionProcessor processor;

        public DeviceConnectionTests()
        {
            panel.Interfaces.Add(new LoopInterface());
            processor = new DeviceConnectionProcessor(queue, DeviceConnectionJobFactory.GetInstance(), panel) { JobRunInterval = 1 };
        }

        public void Dispose()
        {
            processor.Stop();
        }

        /// <summary>
        /// Starts the processor and waits up to 20 seconds for both an empty queue and at least
        /// callCount logged calls. It then waits 50 ms more so that an unexpected extra call still
        /// shows, and returns a copy taken under the lock.
        /// </summary>
        private string[] RunUntil(int callCount)
        {
            processor.Start();
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 20000 && (queue.HasConnection || panel.Calls.Count < callCount))
                Thread.Sleep(10);
            Thread.Sleep(50);
            lock (panel.Calls) return panel.Calls.ToArray();
        }

        [Fact]
        public void ConnectAndDisconnectRunAsJobsInArrivalOrder()
        {
            List<string> changes = new List<string>();
            // The assertion below runs before the processor starts, so the event is raised as each
            // path is added.
            queue.DeviceConnectionChanged += (s, e) => changes.Add(e.ConnectionType + " " + e.DevicePath);

            queue.AddArrivedPath("LOOP#1");
            queue.AddArrivedPath(@"\\?\USB#VID_0456&PID_B734#0#AD9208-FMCEVALZ");
            queue.AddDepartPath("LOOP#1");

            // The USB path is queued as an ADD like any other; the refusal comes later, from the
            // plug-in.
            Assert.Equal(new[] { "ADD LOOP#1", @"ADD \\?\USB#VID_0456&PID_B734#0#AD9208-FMCEVALZ", "REMOVE LOOP#1" }, changes);
            // LOOP#1's arrival shows its panel and refreshes each registered device with the new
            // path. The USB path registers nothing but still refreshes LOOP#1. The departure then
            // removes LOOP#1's panel.
            Assert.Equal(new[]
            {
                "show LOOP#1",
                "refresh LOOP#1 LOOP#1",
                @"refresh LOOP#1 \\?\USB#VID_0456&PID_B734#0#AD9208-FMCEVALZ",
                "remove LOOP#1"
            }, RunUntil(4));
        }

        [Fact]
        public void DeviceNeedingFirmwareIsUpdatedBeforeItsPanelShows()
        {
            queue.AddArrivedPath("LOOP#OLD");

            // The firmware update for the device whose UpdateRequired is true comes before its
            // panel is shown.
            Assert.Equal(new[] { "update LOOP#OLD", "show LOOP#OLD", "refresh LOOP#OLD LOOP#OLD" }, RunUntil(3));
        }

        [Fact]
        public void FailedJobsAreDroppedAndTheQueueGoesOn()
        {
            queue.AddQueryNiVisa("GPIB0::1::INSTR");   // no job for it
            queue.AddArrivedPath("LOOP#1");
            queue.AddArrivedPath("LOOP#1");            // already registered
            queue.AddDepartPath("LOOP#9");             // never registered
            queue.AddArrivedPath("LOOP#2");

            // The NI-VISA query, the duplicate arrival and the unknown departure add no calls.
            // LOOP#2's arrival shows its panel and then refreshes each registered device in
            // registration order, LOOP#1 first.
            Assert.Equal(new[]
            {
                "show LOOP#1",
                "refresh LOOP#1 LOOP#1",
                "show LOOP#2",
                "refresh LOOP#1 LOOP#2",
                "refresh LOOP#2 LOOP#2"
            }, RunUntil(5));
        }

        [Fact]
        public void EmptyQueueRefusesToHandOutAnAction()
        {
            Assert.False(queue.HasConnection);
            // Assert.Throws matches the exact type, so the empty queue must throw a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => queue.GetConnectionAction());
        }
    }
}
