using DortaTor.Vector.Common;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Base class inherited by eval board device plugins
    /// </summary>
    public class IEvalBoardDevice : UserControl
    {
        private bool m_FixedVectorSource;
        private string m_FixedVectorSourceILabel;
        private string m_FixedVectorSourceQLabel;
        private bool m_PlayControlsVisible;
        private bool m_DownloadButtonVisible;
        private int m_NumberOfIQPairs;
        private DataVector[] m_DataVectorI;
        private DataVector[] m_DataVectorQ;

        /// <summary>
        /// Gets the UID of this plugin
        /// </summary>
        public virtual string UID
        {
            // Plugins must override this; the base getter always throws, so reading it from a
            // plugin that does not override fails at run time.
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Tells EVs to activate any blink features available on the board
        /// Used to physically find the hardware connected to the PC
        /// </summary>
        public virtual void Blink()
        {
        }

        /// <summary>
        /// Gets a value indicating whether this plugin exposes the ability to blink
        /// </summary>
        public virtual bool CanBlink
        {
            // The base getter always throws, so a plugin that never overrides it cannot be asked
            // whether it blinks.
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets a list of configurations that are considered valid against
        /// all ports that build this configuration.
        /// </summary>
        public virtual PortConfiguration[] ValidPortConfigurations
        {
            // The base getter always throws; every plugin is expected to supply its own list.
            get { throw new System.NotImplementedException(); }
        }
        
        /// <summary>
        /// Sets which configuration is currently shown by this EvalBoardDevice
        /// </summary>
        public virtual PortConfiguration LoadedConfiguration
        {
            // The base setter ignores the value, so a plugin must override it to react to a
            // configuration change.
            set { }
        }

        /// <summary>
        /// Enables or disables control of this EvalBoardDevice. Idles it's ability to do anything.
        /// </summary>
        public virtual new bool Enabled
        {
            get
            {
                // Hides the Control property with a virtual one so plugins can add their own idle
                // logic while still reaching the real enabled state through base.
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this EvalBoardDevice uses a fixed vector source.
        /// </summary>
        public virtual bool FixedVectorSource
        {
            get
            {
                return m_FixedVectorSource;
            }
            set
            {
                m_FixedVectorSource = value;
            }
        }

        /// <summary>
        /// Tells what control label text to use for port I
        /// </summary>
        public virtual string FixedVectorSourceILabel
        {
            get
            {
                return m_FixedVectorSourceILabel;
            }
            set
            {
                m_FixedVectorSourceILabel = value;
            }
        }

        /// <summary>
        /// Tells what control label text to use for port Q
        /// </summary>
        public virtual string FixedVectorSourceQLabel
        {
            get
            {
                return m_FixedVectorSourceQLabel;
            }
            set
            {
                m_FixedVectorSourceQLabel = value;
            }
        }

        /// <summary>
        /// Enables or disables user interface control of the playback for EvalBoardDevice
        /// </summary>
        public virtual bool PlayControlsVisible
        {
            get
            {
                return m_PlayControlsVisible;
            }
            set
            {
                m_PlayControlsVisible = value;
            }
        }

        /// <summary>
        /// Enables or disables user interface control of the download button for EvalBoardDevice
        /// </summary>
        public virtual bool DownloadButtonVisible
        {
            get
            {
                return m_DownloadButtonVisible;
            }
            set
            {
                m_DownloadButtonVisible = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the number of IQ pairs that the EvalBoardDevice expects to send
        /// </summary>
        public virtual int NumberOfChannels
        {
            get
            {
                return m_NumberOfIQPairs;
            }
            set
            {
                // This stores a pair count, not a single-channel count: two pairs mean four I/Q
                // vectors in all.
                m_NumberOfIQPairs = value;
            }
        }

        /// <summary>
        /// Gets or sets the data file for the I port of the EvalBoardDevice.  To be used if the device has a fixed vector.
        /// </summary>
        public virtual DataVector[] DataFilesI
        {
            get
            {
                return m_DataVectorI;
            }
            set
            {
                m_DataVectorI = value;
            }
        }

        /// <summary>
        /// Gets or sets the data file for the Q port of the EvalBoardDevice.  To be used if the device has a fixed vector.
        /// </summary>
        public virtual DataVector[] DataFilesQ
        {
            get
            {
                return m_DataVectorQ;
            }
            set
            {
                m_DataVectorQ = value;
            }
        }

        /// <summary>
        /// Gets display data to be used to "show" what is happening with playback.
        /// Useful if the hardware has limited or no ability to alert to playback position
        /// </summary>
        public virtual double[,] Data
        {
            // The base getter always throws; a plugin that shows playback must override it.
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Global handler to capture key presses on the UI.
        /// </summary>
        /// <param name="sender">Control causing the call</param>
        /// <param name="e">Keys pressed event arguements</param>
        public virtual void GlobalKeyDown(object sender, KeyEventArgs e)
        { }

        /// <summary>
        /// Property indicating whether the plugin will 
        /// ever require fpga reprogramming. If this returns
        /// true, the IXNEBEX image will also load when the plugin configures 
        /// the board. If false, then the IXNEBEX image will never
        /// load when the plugin is configuring the board.
        /// </summary>
        public virtual bool ForceFpgaImageLoad
        {
            // Defaults to true, so a plugin that does not override this still loads the image
            // every time it configures the board.
            get { return true; }  //defaulting this to true ensures legacy plugins behave the way they did before the addition of this property.
        }
    }
}
