namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Responsible for controlling the JESD204 Framers.
    /// </summary>
    public abstract class JESD204Framer
    {
        /// <summary>
        /// Revision versions that a Framer can output.
        /// </summary>
        public enum eJESD204Revision { PreA, A, B };

        /// <summary>
        /// Subclass versions that a Framer can output.
        /// </summary>
        public enum eSubclass { Subclass0, Subclass1, Subclass2 };

        /// <summary>
        /// Stores the framer's physical location.
        /// </summary>
        protected internal int framer_index = 0;

        /// <summary>
        /// The index fixes which physical framer this object drives and cannot change after
        /// construction.
        /// </summary>
        public JESD204Framer(int index)
        {
            framer_index = index;
        }


        /// <summary>
        /// Gets or sets the JESD204 Revision used by the Framer.
        /// </summary>
        public abstract eJESD204Revision JESD204Revision { get; set; }

        /// <summary>
        /// Gets or Sets the JESD204 Subclass used by the Framer.
        /// </summary>
        public abstract eSubclass Subclass { get; set; }

        /// <summary>
        /// Gets or sets the number of lanes in use by the Framer.
        /// </summary>
        public abstract int L { get; set; }

        /// <summary>
        /// Gets or sets the number of octets per Frame.
        /// </summary>
        public abstract int F { get; set; }

        /// <summary>
        /// Gets or sets the number of frames per Multiframe.
        /// </summary>
        public abstract int K { get; set; }

        /// <summary>
        /// Gets or sets the number of converters control by the framer.
        /// </summary>
        public abstract int N { get; set; }

        /// <summary>
        /// Gets or sets the number of bits per sample.
        /// </summary>
        public abstract int Np { get; set; }

        /// <summary>
        /// Gets or sets the number of converters per device (if the platform supports devices).
        /// </summary>
        public abstract int M { get; set; }

        /// <summary>
        /// Gets or sets the number of samples of converter data in each frame per lane.
        /// </summary>
        public abstract int S { get; set; }

        /// <summary>
        /// Gets or sets the High-Density mode.
        /// </summary>
        public abstract bool HD { get; set; }

        /// <summary>
        /// Gets or sets the scrambler on the lane.
        /// </summary>
        public abstract bool Scrambling { get; set; }

        /// <summary>
        /// Downloads a data vector to the hardware that will be sent out the
        /// framer.
        /// </summary>
        /// <param name="DataVectors">Two-dimensional array of data to be sent.</param>
        /// <param name="ShowProgress">Whether or not to show download progress.</param>
        public abstract void DownloadDataAsync(ushort[][] DataVectors, bool ShowProgress);

        /// <summary>
        /// Downloads a data vector to the hardware that will be sent out the
        /// framer.
        /// </summary>
        /// <param name="DataVectors">Two-dimensional array of data to be sent.</param>
        /// <param name="ShowProgress">Whether or not to show download progress.</param>
        public abstract void DownloadData(ushort[][] DataVectors, bool ShowProgress);

       /// <summary>
       /// Downloads a data vector to the hardware that will be sent out the framer.
       /// </summary>
       /// <param name="address">The address in memory where the vector should be written.</param>
       /// <param name="DataVectors">Two-dimensional array of data to be sent.</param>
       /// <param name="ShowProgress">Whether or not to show download progress.</param>
        public abstract void DownloadData(uint address, ushort[][] DataVectors, bool ShowProgress);

        /// <summary>
        /// Downloads a data vector to the hardware that will be sent out the
        /// framer.
        /// </summary>
        /// <param name="DataVectors">Two-dimensional array of data to be sent.</param>
        /// <param name="ShowProgress">Whether or not to show download progress.</param>
        public abstract void DownloadData(ushort[,] DataVectors, bool ShowProgress);

        /// <summary>
        /// Downloads a data vector to the hardware that will be sent out the
        /// framer.
        /// </summary>
        /// <param name="DataVectors">Two-dimensional array of data to be sent.</param>
        /// <param name="ShowProgress">Whether or not to show download progress.</param>
        public abstract void DownloadData(double[,] DataVectors, bool ShowProgress);

        /// <summary>
        /// Gets the line rate of the framer.
        /// </summary>
        public abstract double LineRate { get; }

        /// <summary>
        /// Gets the state SYNC line in for the framer.
        /// </summary>
        public abstract eSyncState SyncState { get; }

        /// <summary>
        /// Represents the last known sync pin state.
        /// </summary>
        public enum eSyncState { High, Low, Toggling, Unknown };
    }
}
