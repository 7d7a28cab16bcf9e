/*
 * Tests DeviceApiScriptRecorder against a PlatformMonitor. Once a connected provider has been
 * added to the monitor, StartRecording takes that provider and puts a Logger on its platform
 * client, and the Logger then records calls made through a device. With no provider in the
 * monitor, StartRecording throws and the recorder stays idle with no PlatformProvider.
 */
using System;
using System.Linq;
using DortaTor.EvalClient;
using DortaTor.EvalClient.EvalClientServerInterface;
using DortaTor.EvalClient.Tests;
using Xunit;

namespace DortaTor.Csa.DeviceApiSupport.UI.Tests
{
    /// <summary>
    /// The device script recorder attaches its own call logger to the platform that the platform
    /// monitor reports when recording starts. (Stopping shows the WPF export dialog, which does
    /// not run here.)
    /// </summary>
    public class DeviceApiScriptRecorderTests
    {
        [Fact]
        public void RecordsTheCallsMadeThroughThePlatformOfTheMonitor()
        {
            using (var server = new StandInPlatformServer())
            {
                var dialogs = new Dialogs();
                var monitor = new PlatformMonitor();
                // One Dialogs instance serves as both the file dialog service and the message box
                // service.
                var recorder = new DeviceApiScriptRecorder(monitor, dialogs, dialogs, null);
                var provider = ClientFactory.Connect(server);
                var device = ClientFactory.Device(provider);
                monitor.AddPlatformProvider(provider);

                recorder.StartRecording();
                device.Common.platform_identify(new platform_identity_t());

                Assert.True(recorder.IsRecording);
                Assert.Same(provider, recorder.PlatformProvider);
                var logger = Assert.IsType<Logger>(provider.PlatformWrapper.Client.Logger);
                var entry = Assert.Single(logger.Log);
                // The log entry holds the device's Common feature set as the execution context of
                // the call, and method id 1 for platform_identify.
                Assert.Same(device.Common, entry.ExecutionContext);
                Assert.Equal(1u, entry.MethodId);
            }
        }

        [Fact]
        public void RecordingWithoutAPlatformFailsAndLeavesTheRecorderIdle()
        {
            var dialogs = new Dialogs();
            var recorder = new DeviceApiScriptRecorder(new PlatformMonitor(), dialogs, dialogs, null);

            // The failure surfaces as a NullReferenceException with its own message, which the
            // next assertion checks.
            var ex = Assert.Throws<NullReferenceException>(() => recorder.StartRecording());

            Assert.Equal("Platform Logger not available", ex.Message);
            Assert.False(recorder.IsRecording);
            Assert.Null(recorder.PlatformProvider);
        }
    }
}
