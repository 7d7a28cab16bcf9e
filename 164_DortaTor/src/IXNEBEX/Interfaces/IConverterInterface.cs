namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Displays Interfaces common for Data converter (DA/AD) interfaces
    /// </summary>
    public interface IConverterInterface
    {
        /// <summary>
        /// Whether a data clock is seen on the converter interface.
        /// </summary>
        bool DataClockDetected { get; }
        /// <summary>
        /// Frequency of the detected data clock; its meaning depends on DataClockDetected.
        /// </summary>
        double DataClockFrequency { get; }
        
        /// <summary>
        /// The Start address of the play vector to be played back
        /// </summary>
        ulong PlayStartAddress { get; set; }

        /// <summary>
        /// Changes the play vector length
        /// </summary>
        /// <param name="length">The new desired length of the Play vector</param>
        void SetPlayLength(ulong length);

        /// <summary>
        /// Starts playing back the Play vector at the defined PlayStartAddress
        /// </summary>
        void StartPlayback();

        /// <summary>
        /// Stops playing back the Play vector
        /// </summary>
        void StopPlayback();
    }
}
