/*
 * Tests capture on a VirtualCaptureDevice whose Hardware delegate returns the raw bytes a
 * converter would send, built with VirtualCaptureDevice.Raw. A capture splits these bytes into the
 * enabled channels, either interleaved or as one block per channel, and decodes each code by
 * resolution, bit offset and number format. Transactions come from Container and run through
 * TransactionManager. Results are read back from a StoreNode's history, from exported files, or
 * from channel PullData under the capture's tag. Each test builds its own device, so only the
 * read-only sample arrays are shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Evaluation.Capture.Tests
{
    public class CaptureTests
    {
        /// <summary>
        /// Six samples, including the 16-bit extremes -32768 and 32767, so a full-range two's
        /// complement decode must return them unchanged.
        /// </summary>
        private static readonly short[] ChannelA = { 100, -200, 300, -32768, 32767, 0 };
        /// <summary>
        /// Same length as ChannelA, so Zip pairs every sample; Zip stops at the shorter array.
        /// </summary>
        private static readonly short[] ChannelB = { 1, 2, 3, 4, 5, 6 };

        /// <summary>Interleaved A,B,A,B... as the converter sends both enabled channels.</summary>
        private static byte[] Interleaved() => VirtualCaptureDevice.Raw(ChannelA.Zip(ChannelB, (a, b) => new[] { a, b }).SelectMany(p => p));

        /// <summary>
        /// The sample count is per channel, six here, while the delegate returns both channels'
        /// twelve interleaved samples whatever channels or token it is given.
        /// </summary>
        private static VirtualCaptureDevice Device()
        {
            var device = new VirtualCaptureDevice();
            device.GlobalCaptureSettings.SampleCount = ChannelA.Length;
            device.GlobalCaptureSettings.Encoding = BinaryNumberFormat.TwosComplement;
            device.Hardware = (channels, token) => Interleaved();
            return device;
        }

        /// <summary>
        /// Errors are not thrown here but left on the transaction, so each test calls TryThrow or
        /// reads ErrorCause as it needs.
        /// </summary>
        private static T Run<T>(T transaction) where T : Transaction
        {
            TransactionManager.ExecuteTransaction(transaction);
            return transaction;
        }

        /// <summary>
        /// Reads every sample through the indexer, from 0 to SampleCount - 1.
        /// </summary>
        private static double[] Values(ISampleData data) => Enumerable.Range(0, data.SampleCount).Select(i => data[i]).ToArray();

        [Fact]
        public void DataCaptureToStoreRunsTheStandardSequencesAndStoresEachChannel()
        {
            var device = Device();
            var store = new StoreNode();
            device.Add(store);

            var capture = Container.Transaction<DataCaptureToStoreTransaction>();
            capture.Context = device;
            capture.Tag = "run1";
            Run(capture).TryThrow();

            var dataSet = store.History.Single();
            Assert.Equal("run1", dataSet.Name);
            // Each channel is stored under its own series key, "Adc::" followed by the channel
            // name, with a "RawSamples" entry.
            Assert.Equal(ChannelA.Select(v => (double)v), Values(dataSet.GetSeries<ISampleData>("Adc::Channel A", "RawSamples")));
            Assert.Equal(ChannelB.Select(v => (double)v), Values(dataSet.GetSeries<ISampleData>("Adc::Channel B", "RawSamples")));
            Assert.Equal(CaptureStatus.Completed, device.CaptureController.Status);
            // Once stored, the data no longer waits in the channel.
            Assert.Equal(0, device.Channels.First().TotalDataItemCount);
        }

        [Fact]
        public void AnAutoSequencedChannelByChannelCaptureKeepsTheConfiguredSequence()
        {
            var device = Device();
            device.ChannelConfiguration.UseParallelCapture = false;
            device.ChannelConfiguration.AutoSequence = true;
            device.ChannelConfiguration.ChannelSequence = new[] { device.Channels.Last() };

            device.CaptureController.CaptureImmediate("run3");

            // The capture leaves the configured sequence and the auto-sequence flag as they were.
            Assert.Equal(new[] { "Channel B" }, device.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
            Assert.True(device.ChannelConfiguration.AutoSequence);
        }

        [Fact]
        public void DataCaptureToFileWritesOneFilePerEnabledChannel()
        {
            var device = Device();
            using (var folder = new TempFolder())
            {
                var capture = Container.Transaction<DataCaptureToFileTransaction>();
                capture.Context = device;
                capture.Tag = "run2";
                // The export path acts as a base name: the files found carry the channel name
                // after it, with "Channel A" written as "Channel_A", and the wildcard admits any
                // further suffix.
                capture.ExportPath = Path.Combine(folder.Path, "capture.csv");
                Run(capture).TryThrow();

                var fileA = Directory.GetFiles(folder.Path, "captureChannel_A*.csv").Single();
                var fileB = Directory.GetFiles(folder.Path, "captureChannel_B*.csv").Single();
                // Blank lines are skipped, and each value is the last comma-separated field of its
                // line.
                Assert.Equal(ChannelA.Select(v => v.ToString()), File.ReadLines(fileA).Where(l => l.Length > 0).Select(l => l.Split(',').Last().Trim()));
                Assert.Equal(ChannelB.Length, File.ReadLines(fileB).Count(l => l.Length > 0));
            }
        }

        [Fact]
        public void StopCancelsARunningCaptureAndWaitTimesOutUntilThen()
        {
            var device = Device();
            var started = new ManualResetEventSlim();
            // Blocks until the token is cancelled, then throws OperationCanceledException; the
            // return is never reached.
            device.Hardware = (channels, token) =>
            {
                started.Set();
                token.WaitHandle.WaitOne();
                token.ThrowIfCancellationRequested();
                return null;
            };

            var start = Container.Transaction<StandardAsyncDataCaptureSequence>();
            start.Context = device;
            start.Tag = "long";
            Run(start).TryThrow();
            // The async start returns while the capture runs and gives back its tag.
            Assert.Equal("long", start.Result);
            // Waits up to 20 s for the hardware call to begin, so the checks below see a running
            // capture.
            Assert.True(started.Wait(20000));
            Assert.Throws<InvalidOperationException>(() => device.CaptureController.StartCapture("other"));

            var wait = Container.Transaction<StandardWaitOnDataCaptureSequence>();
            wait.Context = device;
            wait.Tag = "long";
            // 50 ms against a capture that never ends by itself, so the wait times out and returns
            // false.
            wait.WaitTimeout = 50;
            Run(wait).TryThrow();
            Assert.False(wait.Result);

            var stop = Container.Transaction<StandardStopDataCaptureSequence>();
            stop.Context = device;
            stop.Tag = "long";
            Run(stop).TryThrow();
            Assert.Equal(CaptureStatus.Stopped, device.CaptureController.Status);
            // Stopping ends the capture as Stopped, and the cancellation is not kept as a
            // CaptureError.
            Assert.Null(device.CaptureError);

            // The next capture gets a fresh cancellation and runs through.
            device.Hardware = (channels, token) => Interleaved();
            var again = Container.Transaction<StandardDataCaptureSequence>();
            again.Context = device;
            again.Tag = "after";
            Run(again).TryThrow();
            Assert.Equal(CaptureStatus.Completed, device.CaptureController.Status);
            // Data is pulled by the tag of the later capture; channel B gets its half of the
            // interleaved stream.
            Assert.Equal(ChannelB.Select(v => (double)v), Values(device.Channels.Last().PullData("after")));
        }

        [Fact]
        public void CaptureWithoutEnabledChannelsFailsAndReportsTheError()
        {
            var device = Device();
            foreach (var channel in device.Channels)
            {
                channel.CaptureSettings.IsEnabled = false;
            }

            var capture = Container.Transaction<StandardDataCaptureSequence>();
            capture.Context = device;
            // Run without TryThrow, so the failure stays on the transaction.
            Run(capture);

            Assert.NotNull(capture.ErrorCause);
            Assert.Equal(CaptureStatus.Failed, device.CaptureController.Status);
            Assert.IsType<ArgumentNullException>(device.CaptureError.GetBaseException());
        }

        [Fact]
        public void NonInterleavedDataIsSplitPerChannelAndARepeatedCaptureReplacesUnpulledData()
        {
            var device = Device();
            device.ChannelConfiguration.Interleaved = false;
            // Block layout: all six samples of A, then all six of B.
            device.Hardware = (channels, token) => VirtualCaptureDevice.Raw(ChannelA.Concat(ChannelB));

            device.CaptureController.CaptureImmediate("block");
            device.CaptureController.CaptureImmediate("block");

            var channelA = device.Channels.First();
            Assert.Equal(ChannelA.Select(v => (double)v), Values(channelA.PullData("block")));
            Assert.Equal(ChannelB.Select(v => (double)v), Values(device.Channels.Last().PullData("block")));
            // A single pull gives the data and leaves nothing behind: the second capture under the
            // same tag replaced the first instead of adding to it.
            Assert.Equal(0, channelA.TotalDataItemCount);
        }

        [Fact]
        public void CodesAreTakenFromTheirBitsAndDecodedByFormat()
        {
            var device = Device();
            device.GlobalCaptureSettings.Resolution = 12;
            device.GlobalCaptureSettings.BitOffset = 4;
            device.GlobalCaptureSettings.SampleCount = 2;
            // With channel B off, both samples go to channel A.
            device.Channels.Last().CaptureSettings.IsEnabled = false;
            // 12-bit codes 0x800 and 0x7FF in the upper bits, with noise in the low nibble.
            device.Hardware = (channels, token) => VirtualCaptureDevice.Raw(new[] { unchecked((short)0x800F), (short)0x7FF5 });

            device.GlobalCaptureSettings.Encoding = BinaryNumberFormat.TwosComplement;
            device.CaptureController.CaptureImmediate("twos");
            // 0x800F shifted right by the 4-bit offset and kept to 12 bits is 0x800. Its sign bit
            // is set, so it becomes 0x800 - 0x1000 = -2048, and 0x7FF5 gives 0x7FF = 2047.
            Assert.Equal(new[] { -2048.0, 2047.0 }, Values(device.Channels.First().PullData("twos")));

            device.GlobalCaptureSettings.Encoding = BinaryNumberFormat.OffsetBinary;
            device.CaptureController.CaptureImmediate("offset");
            // In offset binary the test expects the unsigned codes themselves: 0x800 = 2048 and
            // 0x7FF = 2047.
            Assert.Equal(new[] { 2048.0, 2047.0 }, Values(device.Channels.First().PullData("offset")));
        }

        [Fact]
        public void SelectableControllerForwardsToTheControllerOfTheSelectedContext()
        {
            var boardA = Device();
            var boardB = Device();
            var context = new ContextParameter(boardA);
            // Board A's factory is the default; AddFactory ties the context value "virtual-EVAL-B"
            // to board B.
            var selectable = new SelectableDataCaptureController(context, new DataCaptureControllerFactory<VirtualCaptureController>(boardA));
            selectable.AddFactory("virtual-EVAL-B", new DataCaptureControllerFactory<VirtualCaptureController>(boardB));
            var statuses = new System.Collections.Generic.List<CaptureStatus>();
            selectable.CaptureStatusChanged += (s, e) => statuses.Add(e.UpdatedStatus);

            void Select(string value)
            {
                // Each change of Data is made under write access from the parameter's access
                // control.
                using (context.AccessControl.GetAccess(DortaTor.Csa.ThreadSafe.AccessLevel.Write))
                {
                    context.Data = value;
                }
            }

            Select("EVAL-A");
            // "EVAL-A" has no factory of its own here, and the parent is board A.
            Assert.Same(boardA, selectable.Parent);
            Select("virtual-EVAL-B");
            Assert.Same(boardB, selectable.Parent);
            Select(ContextParameter.DefaultValue);
            // Selecting the default value leaves board B as the parent.
            Assert.Same(boardB, selectable.Parent);

            selectable.CaptureImmediate("sel");
            // While the default value is selected, a capture raises no status change on the
            // selectable controller.
            Assert.Empty(statuses);
            Select("virtual-EVAL-B");
            selectable.CaptureImmediate("sel");
            // Once B is picked again, its capture's status changes are forwarded in order.
            Assert.Equal("InProgress,Completed", string.Join(",", statuses));
            Assert.Equal(ChannelA.Select(v => (double)v), Values(boardB.Channels.First().PullData("sel")));
        }

        [Fact]
        public void ARawFileInterceptorWritesTheRawCaptureToABinFile()
        {
            var device = Device();
            using (var folder = new TempFolder())
            {
                var interceptor = new RawCaptureFileInterceptor(new FileStreamProvider(), ExportMode.Overwrite)
                {
                    ExportPath = Path.Combine(folder.Path, "raw.dat"),
                    FileStreamParameters = new FileStreamParameters(FileMode.Create, FileAccess.Write, FileShare.None)
                };
                // The raw stream of every capture now goes to the interceptor.
                device.CaptureController.RawStreamProcessor = interceptor;

                device.CaptureController.CaptureImmediate("raw");

                // The raw bytes are written unchanged, to "raw.bin" even though the export path
                // ends in ".dat".
                Assert.Equal(Interleaved(), File.ReadAllBytes(Path.Combine(folder.Path, "raw.bin")));
                // The channels get nothing while the interceptor takes the raw stream.
                Assert.Equal(0, device.Channels.First().TotalDataItemCount);
            }
        }

        [Fact]
        public void ARawCaptureToFileThatFailsToStartLeavesLaterCapturesToTheChannels()
        {
            var device = Device();
            ((ConfigurableSequenceCollection)device.Sequences).Add(DeviceSequenceId.RawCaptureToFile, Container.Transaction<StandardDataCaptureSequence>(), device);
            // The hardware fails, so the raw capture cannot start.
            device.Hardware = (channels, token) => throw new IOException("No link");
            using (var folder = new TempFolder())
            {
                var raw = new AsyncRawCaptureToFileTransaction(new FileStreamProvider())
                {
                    Context = device,
                    ExportPath = Path.Combine(folder.Path, "raw.dat"),
                    Tag = "raw",
                    ExportSessionFile = false
                };
                Run(raw);
                Assert.NotNull(raw.ErrorCause);

                device.Hardware = (channels, token) => Interleaved();
                device.CaptureController.CaptureImmediate("raw");

                Assert.Equal(ChannelA.Select(v => (double)v), Values(device.Channels.First().PullData("raw")));
                // No raw file is written: the later capture went to the channels instead.
                Assert.False(File.Exists(Path.Combine(folder.Path, "raw.bin")));
            }
        }

        [Fact]
        public void PickingEnabledFromTheHighDensityChoicesTurnsHighDensityOn()
        {
            var jesd = new StandardJesd204BParameters();
            var hd = (IDeviceParameter<bool>)jesd["hd"];

            // Assigns the value of the validator's element shown as "Enabled", as picking from the
            // offered choices would.
            hd.Data = ((EnumerationValidator<bool>)hd.Validator).Elements.Single(e => e.DisplayName == "Enabled").Value;

            Assert.True(jesd.HD);
        }
    }
}
