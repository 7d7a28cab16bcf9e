using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Additional Interfaces used only for IXNEBEX Dac interfaces (i.e. not on the IXNEBEX2)
    /// </summary>
    public interface IConverterInterfaceIxnebexExtended
    {
        /// <summary>
        /// Gets or sets the play mode.
        /// </summary>
        /// <value>The play mode.</value>
        PlayMode PlayMode { get; set; }

        /// <summary>
        /// Gets or sets number of times the play vector should be played if play mode is count
        /// </summary>
        ulong PlayCount { get; set; }

        /// <summary>
        /// Pauses playback until StartPlayback or stops playback is called
        /// </summary>
        void PausePlayback();
    }
}
