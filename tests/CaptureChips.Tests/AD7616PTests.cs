using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Transactions;
using Xunit;

namespace CaptureChips.Tests
{
    public class AD7616PTests
    {
        // With the sequencer on and no auto sequence, ConfigureChannels reads the sequencer stack set by hand into
        // the capture's channel sequence. (PeriodicityCheck warns through the WPF dispatcher: not run here.)
        [Fact]
        public void ConfigureChannelsTakesTheSequencerStackSetByHand()
        {
            var host = CaptureHost.Load("Chip.AD7616P", "AD7616P");
            var chip = (StandardCaptureChip)host.Chip;
            host.Parameter<int>("SSREN0").Data = 1;
            host.Parameter<int>("ASEL0").Data = 1;
            host.Parameter<int>("BSEL0").Data = 3;
            host.Parameter<bool>("SEQEN").Data = true;

            host.Run("@ConfigureChannels");

            Assert.Equal(new[] { "VA1", "VB3" }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
            Assert.Equal(0x131, (int)host.Read("SEQUENCER_STACK_0"));
        }

        // A channel that the stack takes three times (not a power of two) would give no FFT: refused.
        [Fact]
        public void StackThatTakesAChannelThreeTimesIsRefused()
        {
            var host = CaptureHost.Load("Chip.AD7616P", "AD7616P");
            for (var step = 0; step < 3; step++)
            {
                host.Parameter<int>("ASEL" + step).Data = 1;
                host.Parameter<int>("BSEL" + step).Data = 3;
            }

            host.Parameter<int>("SSREN2").Data = 1;
            host.Parameter<bool>("SEQEN").Data = true;

            var error = Assert.ThrowsAny<Exception>(() => host.Run("@ConfigureChannels"));
            Assert.Contains("power of 2", error.InnerException.Message);
        }

        // A serial (not simultaneous) capture of one channel: ConfigureChannels puts it in the channel register and
        // pairs it with the dummy channel, the SDP capture command reads it, and its samples alone reach the analysis
        // node's data set, whose analyzers run on them. (With the sequencer on, the capture first runs
        // PeriodicityCheck, whose warning goes through the WPF dispatcher: Mono cannot compile it.)
        [Fact]
        public void SerialCaptureOfOneChannelIsStoredAndAnalyzed()
        {
            var host = CaptureHost.LoadOnSdp("Chip.AD7616P", "AD7616P");
            var chip = (StandardCaptureChip)host.Chip;
            chip.ChannelConfiguration.UseParallelCapture = false;
            chip.ChannelConfiguration.AutoSequence = true;
            foreach (var channel in chip.Channels)
            {
                channel.CaptureSettings.IsEnabled = channel.Name == "VB3";
            }

            host.Parameter<int>("virtual-parameter-chkd-sample-count").Data = 1024;
            var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
            capture.Context = chip;
            TransactionManager.ExecuteTransaction(capture);
            capture.TryThrow();

            Assert.Equal(0x30, (int)host.Read("CHANNEL"));
            var analysis = chip.Children.OfType<DataAnalysisNode>().Single();
            var dataSet = analysis.History.Single();
            var source = dataSet.SeriesSources.Single();
            Assert.EndsWith("VB3", source);
            Assert.Equal(1024, dataSet.GetSeries<ISampleData>(source, "RawSamples").SampleCount);

            analysis.Runner.StartAnalysis(analysis, dataSet.Name, "All", false);
            Assert.True(analysis.Runner.WaitOnAnalysis(analysis, dataSet.Name, "All", 30000));
            Assert.All(analysis.AnalyzerIds, id => Assert.NotEmpty(dataSet.GetResults(source, id)));
        }
    }
}
