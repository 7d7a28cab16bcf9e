// Plain stand-in for DortaTor.IXNEBEX.EvaluationBoards.SPI_Settings (Evaluation Board Service client): the
// SPI settings of one transfer. Board XML files carry it, so it stays XML-serializable.
namespace DortaTor.IXNEBEX.EvaluationBoards
{
    public class SPI_Settings
    {
        public enum IdleStates
        {
            Low,
            High,
        }

        public enum TransmitClocks
        {
            Leading_Clock,
            Trailing_Clock,
        }

        public enum InputSamplingTimes
        {
            At_Middle,
            At_End,
        }

        public enum WireCounts
        {
            Three_Wire,
            Four_Wire,
        }

        public SPI_Settings()
        {
            this.WireCount = WireCounts.Four_Wire;
            this.CSHighAtCompletion = true;
        }

        public SPI_Settings(SPI_Settings other)
        {
            this.ClockFrequency = other.ClockFrequency;
            this.ChipSelect = other.ChipSelect;
            this.ClockPolarity = other.ClockPolarity;
            this.TransmitClock = other.TransmitClock;
            this.InputSamplingTime = other.InputSamplingTime;
            this.WireCount = other.WireCount;
            this.AddressWidth = other.AddressWidth;
            this.DataWidth = other.DataWidth;
            this.CSHighAtCompletion = other.CSHighAtCompletion;
        }

        public double ClockFrequency { get; set; }

        public int ChipSelect { get; set; }

        public IdleStates ClockPolarity { get; set; }

        public TransmitClocks TransmitClock { get; set; }

        public InputSamplingTimes InputSamplingTime { get; set; }

        public WireCounts WireCount { get; set; }

        /// <summary>Address and data bits of a register transfer; -1 leaves the transfer unsplit.</summary>
        public int AddressWidth { get; set; }

        public int DataWidth { get; set; }

        /// <summary>Whether chip select is released when the transfer ends; false keeps it for the next one.</summary>
        public bool CSHighAtCompletion { get; set; }
    }
}
