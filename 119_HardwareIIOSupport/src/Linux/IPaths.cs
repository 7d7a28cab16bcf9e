using Hardware.IIOSupport;
using System.Linq;

namespace Hardware.IIOSupport.Linux
{
    /// <summary>
    /// Useful locations in the EVB's Linux file system.
    /// </summary>
    public static class EmbeddedPaths
    {
        /// <summary>
        /// Root path for board file system
        /// </summary>
        public static readonly string RootLocation = "/root/eval";

        // Public
        /// <summary>
        /// Linux scripts
        /// </summary>
        public static readonly string ScriptsLocation = $"{RootLocation}/bin";
        /// <summary>
        /// Carriers folder
        /// </summary>
        public static readonly string CarriersLocation = $"{RootLocation}/carriers";
        // Internal
        /// <summary>
        /// The currently active carrier
        /// </summary>
        internal static readonly string ActiveLocation = $"{RootLocation}/evb_active";
        /// <summary>
        /// The default uImage kernel if the carrier doesn't have one to load
        /// </summary>
        internal static readonly string DefaultKernelFile = $"/boot/zynq-common/uImage";
        /// <summary>
        /// All scripts executable from the linux OS
        /// </summary>
        internal static readonly LinuxScriptPaths ScriptPaths = new LinuxScriptPaths(ScriptsLocation);
    }

    /// <summary>
    /// Linux script locations
    /// </summary>
    internal class LinuxScriptPaths
    {
        /// <summary>
        /// Every script path is built under this folder each time it is read.
        /// </summary>
        private string scriptRootLocation;

        /// <summary>
        /// Initialize the linux scripts
        /// </summary>
        /// <param name="rootLocation"></param>
        internal LinuxScriptPaths(string rootLocation)
        {
            scriptRootLocation = rootLocation;
        }

        /// <summary>
        /// Run an overlay script
        /// </summary>
        internal string DoOverlay => $"{scriptRootLocation}/do_overlay.sh";
        /// <summary>
        /// Implement the overlay on the EVB
        /// </summary>
        internal string LoadEvbOverlay => $"{scriptRootLocation}/load_evb_overlay.sh";
        /// <summary>
        /// Load the bitstream to the EVB's PL (programmable logic)
        /// </summary>
        internal string LoadBitstream => $"{scriptRootLocation}/load_bitstream.sh";
        /// <summary>
        /// Check if a device tree (DT) node exists
        /// </summary>
        internal string CheckForDtNode => $"{scriptRootLocation}/check_for_dt_node.sh";
        /// <summary>
        /// Configure the LED's on the EVB
        /// </summary>
        internal string ConfigureLeds => $"{scriptRootLocation}/configure_leds.sh";
        /// <summary>
        /// Get a device tree node's property
        /// </summary>
        internal string GetDtProperty => $"{scriptRootLocation}/get_dt_property.sh";
        /// <summary>
        /// Get the sha1 sum of a file to compare for equivalence
        /// </summary>
        internal string GetSha1Sum => $"{scriptRootLocation}/get_sha1sum.sh";
        /// <summary>
        /// Set a device tree node's property
        /// </summary>
        internal string SetDtProperty => $"{scriptRootLocation}/set_dt_property.sh";
    }
}
