using System;
using DortaTor.Csa.Validation;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Transactions;
using Xunit;

namespace CaptureChips.Tests
{
    public class AD7616Tests
    {
        // With the auto sequence, the enabled channels of a simultaneous capture become the chip's sequencer steps;
        // its ConfigureChannels sequence takes them as the capture's channel sequence and writes the sequencer,
        // with the CRC off, to the chip.
        [Fact]
        public void ConfigureChannelsPairsTheEnabledChannelsAndWritesTheChannelRegister()
        {
            var host = CaptureHost.Load("Chip.AD7616", "AD7616");
            var chip = (StandardCaptureChip)host.Chip;
            Assert.Equal(new[] { "VA0", "VA1", "VA2", "VA3", "VA4", "VA5", "VA6", "VA7", "VB0", "VB1", "VB2", "VB3", "VB4", "VB5", "VB6", "VB7" },
                chip.Channels.Take(16).Select(c => c.Name));
            host.Parameter<bool>("CRCEN").Data = true;
            chip.ChannelConfiguration.AutoSequence = true;

            foreach (var channel in chip.Channels)
            {
                channel.CaptureSettings.IsEnabled = channel.Name == "VA2" || channel.Name == "VB5";
            }

            host.Run("@ConfigureChannels");

            Assert.Equal(new[] { "VA2", "VB5" }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
            // A2 and B5 in the first step, which ends the sequence; the sequencer on, the CRC off.
            Assert.Equal(0x152, (int)host.Read("SEQUENCER_STACK_0"));
            Assert.Equal(0x20, (int)host.Read("CONFIGURATION") & 0x21);
        }

        // Two simultaneous channels halve the samples each may have: the sample count the capture settings offer
        // takes 524288, and 1048576 is reported on the parameter as a conversion error.
        [Fact]
        public void SampleCountAboveWhatTheEnabledChannelsAllowIsRefused()
        {
            var host = CaptureHost.Load("Chip.AD7616", "AD7616");
            var chip = (StandardCaptureChip)host.Chip;
            chip.Channels.Single(c => c.Name == "VB0").CaptureSettings.IsEnabled = true;
            var sampleCount = host.Parameter<int>("virtual-parameter-chkd-sample-count");

            sampleCount.Data = 524288;
            Assert.Equal(524288, (int)chip.GlobalCaptureSettings.SampleCount);
            Assert.DoesNotContain(chip.ValidationManager.GetMediators(sampleCount), m => m.Result.MessageType == ValidationMessageType.Error);

            sampleCount.Data = 1048576;
            var refusal = chip.ValidationManager.GetMediators(sampleCount).Single(m => m.Result.MessageType == ValidationMessageType.Error);
            Assert.Contains("max is 524288", refusal.Result.Message);
        }

        // With the sequencer off, a channel A select of 8 or above names no channel of bank A: ConfigureChannels
        // takes only the bank B channel of the channel register.
        [Fact]
        public void AChannelASelectAboveBankAAddsNoChannel()
        {
            var host = CaptureHost.Load("Chip.AD7616", "AD7616");
            var chip = (StandardCaptureChip)host.Chip;
            host.Parameter<int>("CHA").Data = 8;
            host.Parameter<int>("CHB").Data = 5;

            host.Run("@ConfigureChannels");

            Assert.Equal(new[] { "VB5" }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
        }

        // On an SDP controller the register controller reaches the chip through the board's asynchronous parallel
        // port: a register written to the device reads back from it.
        [Fact]
        public void RegistersAreWrittenAndReadOverTheParallelPortOfTheSdpController()
        {
            var host = CaptureHost.LoadOnSdp("Chip.AD7616", "AD7616");
            host.Register("SEQUENCER_STACK_0").Data = 0x152;
            host.Write("SEQUENCER_STACK_0");

            Assert.Equal(0x152, (int)host.Read("SEQUENCER_STACK_0"));
        }

        // The analyzers that the chip XML names make the chip's default analysis node, named after the chip.
        [Fact]
        public void ChipXmlGivesTheChipItsAnalysisNodeWithItsAnalyzers()
        {
            var chip = (StandardCaptureChip)CaptureHost.Load("Chip.AD7616", "AD7616").Chip;

            var analysis = chip.Children.OfType<DataAnalysisNode>().Single();
            Assert.True(analysis.IsDefault);
            Assert.Equal(new[] { "FFT", "Histogram", "INL", "DNL", "Waveform" }, analysis.AnalyzerIds);
        }

        // The program's DataCaptureToStore on the chip: ConfigureChannels takes the channel pair of the channel
        // register, the capture controller runs the SDP capture command (the stand-in answers with counting words),
        // the demuxer splits the samples per channel into a data set of the chip's analysis node, and its FFT,
        // histogram, INL, DNL and waveform analyzers then run on each channel.
        [Fact]
        public void CaptureToStoreDemuxesPerChannelAndTheAnalysisNodeAnalyzesIt()
        {
            var host = CaptureHost.LoadOnSdp("Chip.AD7616", "AD7616");
            var chip = (StandardCaptureChip)host.Chip;
            host.Parameter<int>("CHA").Data = 2;
            host.Parameter<int>("CHB").Data = 5;
            host.Parameter<int>("virtual-parameter-chkd-sample-count").Data = 4096;

            var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
            capture.Context = chip;
            capture.Tag = "Capture 1";
            TransactionManager.ExecuteTransaction(capture);
            capture.TryThrow();

            var analysis = chip.Children.OfType<DataAnalysisNode>().Single();
            var dataSet = analysis.History.Single();
            Assert.Equal(new[] { "VA2", "VB5" }, dataSet.SeriesSources.Select(source => source.Split('.').Last()));
            var va2 = dataSet.GetSeries<ISampleData>(dataSet.SeriesSources.First(), "RawSamples");
            var vb5 = dataSet.GetSeries<ISampleData>(dataSet.SeriesSources.Last(), "RawSamples");
            Assert.Equal(4096, va2.SampleCount);
            // The pairs alternate A and B: the counting words split into the even and the odd codes.
            Assert.Equal(new[] { 0.0, 2, 4 }, new[] { va2[0], va2[1], va2[2] });
            Assert.Equal(new[] { 1.0, 3, 5 }, new[] { vb5[0], vb5[1], vb5[2] });

            analysis.Runner.StartAnalysis(analysis, dataSet.Name, "All", false);
            Assert.True(analysis.Runner.WaitOnAnalysis(analysis, dataSet.Name, "All", 30000));
            foreach (var source in dataSet.SeriesSources)
            {
                Assert.All(analysis.AnalyzerIds, id => Assert.NotEmpty(dataSet.GetResults(source, id)));
            }
        }
    }
}
