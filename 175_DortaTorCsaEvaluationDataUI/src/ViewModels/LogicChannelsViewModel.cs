/*
 * Splits a source's integer samples into one chart series per bit for the logic view.
 * LogicChannelsViewModel holds one LogicChannelViewModel per bit, created once for a given
 * resolution. Each UpdateValues call reads the slice set through StartIndex and SliceSize, draws
 * each bit on its own vertical lane and refills the ChannelViewModel collection with the bit
 * channels in bit order.
 */
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// This class construct each bit channels and the channel combined by all bit channels.
    /// </summary>
    public class LogicChannelsViewModel : LineRenderableSeriesViewModel
    {
        private LogicChannelViewModel[] logicLevels;
        private ObservableCollection<LogicChannelViewModel> channelViewModels
            = new ObservableCollection<LogicChannelViewModel>();
        private string sourcePath;
        private int resolution;
        private int startIndex;
        private IRange sharedXRange = new DoubleRange(0, 0);
        /// <summary>
        /// Used only when UpdateValues runs, so SliceSize and StartIndex must be set before that
        /// call to take effect.
        /// </summary>
        private int sliceSize = 512;

        public LogicChannelsViewModel(int resolution, Color stroke, string sourcePath)
        {
            CreateBitChannels(resolution, stroke);
            this.sourcePath = sourcePath;
            this.resolution = resolution;

            // Create combined channel for all logic levels
            DataSeries = new XyDataSeries<int, int> { SeriesName = "LogicAnalysis" };

        }

        public ObservableCollection<LogicChannelViewModel> ChannelViewModel
        {
            get { return channelViewModels; }
            set { channelViewModels = value; }
        }

        public int SliceSize
        {
            set { sliceSize = value; }
        }

        public int StartIndex
        {
            set { startIndex = value; }
        }

        public void UpdateValues(ISampleData samples)
        {
            ChannelViewModel.Clear();
            // Copies the raw Y values into an array and truncates each to an int below. Samples
            // from startIndex to startIndex plus the slice length must exist, or indexing throws.
            var data = ((IXyData<double, double>)samples).YData.ToArray(samples.SampleCount);
            // The slice is the smaller of the chosen size and the sample count, for example 512
            // when there are 300 samples.
            var numSample = sliceSize < samples.SampleCount ? sliceSize : samples.SampleCount;
            logicLevels.ForEach(n => n.Yaxis = new int[numSample]);
            for (int i = 0; i < numSample; i++)
            {
                int value = (int)(data[i + startIndex]);
                for (int j = resolution - 1; j >= 0; j--)
                {
                    // Extracts bit j and lifts it by j*2 so each bit has its own lane. For value 5
                    // (binary 101) with 3 bits, bit 0 gives 1, bit 1 gives 2 and bit 2 gives 5.
                    int digital = (int)(((value & (1U << (j))) >> j) + (j * 2));
                    logicLevels[j].Yaxis[i] = digital;
                }
            }

            for (int i = 0; i < logicLevels.Length; i++)
            {
                logicLevels[i].LogicResults.Clear();
                // X values start at startIndex, so the points keep their sample positions instead
                // of restarting at zero for each slice.
                logicLevels[i].LogicResults.Append(Enumerable.Range(startIndex, logicLevels[i].Yaxis.Length), logicLevels[i].Yaxis);
                logicLevels[i].DataSeries = logicLevels[i].LogicResults;
                ChannelViewModel.Add(logicLevels[i]);
            }
        }

        private void CreateBitChannels(int resolution, Color stroke)
        {
            logicLevels = new LogicChannelViewModel[resolution];
            for (int i = 0; i < resolution; i++)
            {
                logicLevels[i] = new LogicChannelViewModel
                {
                    LogicResults = new XyDataSeries<int, int> { SeriesName = "Bit " + i.ToString() },
                    StyleKey = "LineSeriesStyle",
                    Stroke = stroke,
                    IsDigitalLine = true,
                    IsVisible = true,
                    ChannelNo = i,
                    AntiAliasing = false,
                    StrokeThickness = 1
                };
                // The bit channels share one stroke colour; only the channel number and series
                // name tell them apart.
                logicLevels[i].Xaxis = Enumerable.Empty<int>();
                ChannelViewModel.Add(logicLevels[i]);
            }
        }
    }

    /// <summary>
    /// This class is for each bit channel, include xaxis, yaxis, channel no.
    /// </summary>
    public class LogicChannelViewModel : LineRenderableSeriesViewModel
    {
        private int channelNo;
        private XyDataSeries<int, int> dataSeries = new XyDataSeries<int, int>();

        public LogicChannelViewModel() { }

        public int ChannelNo
        {
            get
            {
                return channelNo;
            }
            set
            {
                channelNo = value;
            }
        }

        public string ChannelName
        {
            get
            {
                // The name has a leading space, unlike the "Bit n" series name set in
                // CreateBitChannels.
                return " Bit " + channelNo;
            }
        }

        public XyDataSeries<int, int> LogicResults
        {
            get
            {
                return dataSeries;
            }
            set
            {
                dataSeries = value;
            }
        }

        public IEnumerable<int> Xaxis
        {
            get; set;
        }

        public int[] Yaxis
        {
            get; set;
        }
    }
}
