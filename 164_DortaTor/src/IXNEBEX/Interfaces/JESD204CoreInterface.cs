using System;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Describes the common interface needed for a JESD204 Core Ip.
    /// </summary>
    public abstract class JESD204CoreInterface
    {
        #region Type Definitions

        /// <summary>
        /// Trigger Out modes.
        /// </summary>
        public enum TriggerOutMode { None, Sob };

        /// <summary>
        /// Trigger In modes
        /// </summary>
        public enum TriggerInMode { None, Level };

        /// <summary>
        /// Trigger In polarities
        /// </summary>
        public enum TriggerInPolarity { Low, High };

        /// <summary>
        /// Trigger In status
        /// </summary>
        public enum TriggerInStatus { Low, High, Toggling, Unknown };

        /// <summary>
        /// Enumeration of DDR Memory arrangement for the interface
        /// </summary>
        public enum DDRMemorySelect { DDR1, DDR2 };

        /// <summary>.
        /// Memory priority.
        /// </summary>
        public enum MemoryPriority { HOST, FMC };

        // Subclass mode
        public enum SubclassMode { Subclass0, Subclass1, Subclass2 };

        // JESD204 revisions available
        public enum eJESD204Revision { PreA, A, B };

        #endregion   // Type Definitions

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        protected JESD204CoreInterface()
        {
        }

        #endregion   // Constructor

        #region Abstract Properties

        /// <summary>
        /// Gets ot sets the number of Framers in the interface.
        /// </summary>
        public abstract int FramerCount { get; set; }

        /// <summary>
        /// Gets the collection of objects that represent the Framers.
        /// </summary>
        public abstract JESD204CoreFramer[] Framers { get; }

        /// <summary>
        /// Gets ot sets the number of Lanes in the interface.
        /// </summary>
        public abstract int LaneCount { get; set; }

        /// <summary>
        /// Gets the collection of objects that represent the lanes.
        /// </summary>
        public abstract JESD204CoreLane[] Lanes { get; }

        #endregion   // Abstract Properties

        #region Abstract Methods

        /// <summary>
        /// Resets the interface back to the default state. Basically all parameters are defalted.
        /// * Hard reset the interface
        /// * Interface logical lanes are re-mapped to physical lanes
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Gets or sets the DDR memory used by the interface.
        /// </summary>
        public abstract JESD204CoreInterface.DDRMemorySelect DDRMemory { get; set; }

        /// <summary>
        /// Sets the Logic Analyzer signal input to a RxCoreInterface signal using the
        /// location index. Calls into the parent interface to do the actual operation.
        /// </summary>
        /// <param name="signal">The signal to set the input for.</param>
        /// <param name="location">The location of the signal to map the logic analyzer.</param>
        public abstract void SetSignalLAPort(string signal, int location);

        /// <summary>
        /// Gets the Logic Analyzer signal location from a RxCoreInterface signal input
        /// </summary>
        /// <param name="signal">The signal to set the input for.</param>
        public abstract int GetSignalLAPort(string signal);

        /// <summary>
        /// Gets or sets the member that controls configuration of the interface for
        /// using the SysReset signal (Subclass 1), or using the Sync signal (Subclass 2).
        /// </summary>
        public abstract bool EnableSysRefSourcing { get; set; }

        /// <summary>
        /// Synchronizes both direction clock domains (Tx and Rx).
        /// </summary>
        /// <returns>Returns True if the clock domains synchronize, else False.</returns>
        public abstract bool SyncClocks();

        /// <summary>
        /// Synchronizes both direction clock domains (Tx and Rx).
        /// </summary>
        /// <param name="forceReset">Synchronizes the clock domains with a Reset. Causes an interface hard reset.</param>
        /// <returns>Returns True if the clock domains synchronize, else False.</returns>
        public abstract bool SyncClocks(bool forceReset);

        /// <summary>
        /// Determines the interface status.
        /// </summary>
        /// <returns>Returns a string describing the interface status.</returns>
        public abstract string GetStatus();

        /// <summary>
        /// Gets or sets the framer enable member. Enables framer operation.
        /// </summary>
        public abstract bool Enable { get; set; }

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
        /// Gets or sets the parameter that controls the framing conversion rate (for
        /// distributing the data vector to all of the configured framers.
        /// For example, if only 1 framer is configured, the frame to clock ratio is 4,
        /// if 2 framers are configured, the frame to clock ratio is 2, and if four framers
        /// are configured then the frame to clock ratio is 1. All this math assumes
        /// 8 lane interface. An 'N' lane interface will have a frame to clock ratio of
        /// ((N / L) / FramerCount).
        /// </summary>
        public abstract int CF { get; set; }

        /// <summary>
        /// Gets or sets the parameter that controls the number of control bits per sample.
        /// </summary>
        public abstract int CS { get; set; }

        /// <summary>
        /// Gets the line rate of the entire interface.
        /// </summary>
        public abstract double LineRate { get; }

        /// <summary>
        /// Gets or sets the JESD204 Subclass used by the Framer.
        /// </summary>
        public abstract SubclassMode Subclass { get; set; }

        /// <summary>
        /// Gets or sets the JESD204 Revision used by the Framer.
        /// </summary>
        public abstract eJESD204Revision JESD204Revision { get; set; }

        /// <summary>
        /// Reads data from DDR
        /// </summary>
        /// <param name="address">The address to start reading from.</param>
        /// <param name="numBytes">The length, in bytes, data to read.</param>
        /// <returns>A one dimensional instance of bytes</returns>
        public abstract Byte[] _ReadMemory(uint address, uint numBytes);

        /// <summary>
        /// Writes data to DDR
        /// </summary>
        /// <param name="address">The address to start writting to.</param>
        /// <param name="data">The data to be written.</param>
        public abstract void _WriteMemory(uint address, Byte[] data);

        #endregion   // Abstract Methods
    }
}
