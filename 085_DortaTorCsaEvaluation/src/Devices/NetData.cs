namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// One kind of data that a block port carries and a net hands on from an output to its inputs.
    /// </summary>
    public abstract class NetData : ViewModelBase
    {
        /// <summary>
        /// Takes the values of a data object of the same kind.
        /// </summary>
        public abstract void CopyFrom(NetData source);
    }

    /// <summary>
    /// The clock (or signal) frequency at a port, in Hz.
    /// </summary>
    public class ClockData : NetData
    {
        private decimal frequency;

        public decimal Frequency
        {
            get => this.frequency;
            set => this.SetPropertyValue(ref this.frequency, value);
        }

        public override void CopyFrom(NetData source)
        {
            if (source is ClockData clock)
            {
                this.Frequency = clock.Frequency;
            }
        }
    }

    /// <summary>
    /// The center frequency of a (complex) signal at a port, in Hz; NCOs and mixers shift it.
    /// </summary>
    public class SignalData : NetData
    {
        private decimal centerFrequency;

        public decimal CenterFrequency
        {
            get => this.centerFrequency;
            set => this.SetPropertyValue(ref this.centerFrequency, value);
        }

        public override void CopyFrom(NetData source)
        {
            if (source is SignalData signal)
            {
                this.CenterFrequency = signal.CenterFrequency;
            }
        }
    }

    /// <summary>
    /// Marks a port that carries a digital signal: its clock and its signal data travel with it.
    /// </summary>
    public class DigitalData : NetData
    {
        /// <summary>
        /// Gets or sets whether the frequency at this port is compared with the frequency of the ports it is joined to.
        /// </summary>
        public bool CompareFrequency { get; set; }

        public override void CopyFrom(NetData source)
        {
        }
    }

    /// <summary>
    /// Marks a port that carries an analog signal.
    /// </summary>
    public class AnalogData : NetData
    {
        public override void CopyFrom(NetData source)
        {
        }
    }
}
