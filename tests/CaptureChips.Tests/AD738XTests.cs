using System.Linq;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using Xunit;

namespace CaptureChips.Tests
{
    public class AD738XTests
    {
        // The program's DataCaptureToStore on the AD7386 with its sequencer on: ConfigureChannels orders both ADCs' two
        // channels and applies the settings, the capture controller writes the SDP FPGA's capture registers, waits for it to report the
        // capture done and reads the samples (counting words on the stand-in), whose alert bit it masks; the four
        // channels reach the analysis node's data set and its analyzers run on them.
        [Fact]
        public void CaptureToStoreFillsTheFourChannelsAndTheAnalysisNodeAnalyzesThem()
        {
            var host = CaptureHost.LoadOnSdp("Chip.AD738X", "AD7386");
            var chip = (StandardCaptureChip)host.Chip;
            host.Parameter<int>("virtual-parameter-chkd-sample-count").Data = 4096;
            host.Parameter<int>("SEQ").Data = 1;

            var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
            capture.Context = chip;
            TransactionManager.ExecuteTransaction(capture);
            capture.TryThrow();

            var analysis = chip.Children.OfType<DataAnalysisNode>().Single();
            var dataSet = analysis.History.Single();
            Assert.Equal(new[] { "Channel A", "Channel B", "Channel C", "Channel D" }, dataSet.SeriesSources.Select(source => source.Split('.').Last()));
            Assert.All(dataSet.SeriesSources, source => Assert.Equal(4096, dataSet.GetSeries<ISampleData>(source, "RawSamples").SampleCount));

            analysis.Runner.StartAnalysis(analysis, dataSet.Name, "All", false);
            Assert.True(analysis.Runner.WaitOnAnalysis(analysis, dataSet.Name, "All", 30000));
            Assert.All(dataSet.SeriesSources, source => Assert.All(analysis.AnalyzerIds, id => Assert.NotEmpty(dataSet.GetResults(source, id))));
        }

        // The sample count offers the powers of two from 4096 to 524288; another count is refused.
        [Fact]
        public void SampleCountOutsideTheOfferedSizesIsRefused()
        {
            var host = CaptureHost.Load("Chip.AD738X", "AD7386");
            var chip = (StandardCaptureChip)host.Chip;
            var sampleCount = host.Parameter<int>("virtual-parameter-chkd-sample-count");

            Assert.False(sampleCount.TrySetData(5000, out var refused));
            Assert.True(refused.IsError);
            Assert.True(sampleCount.TrySetData(8192, out _));
            Assert.Equal(8192, sampleCount.Data);
        }
    }
}
