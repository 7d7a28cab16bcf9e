namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// This class is used to reconstruct the name of the 
    /// bitfile used to configure the components.
    /// </summary>
    public class Ads7SeriesFpgaInfo
    {
        /// <summary>
        /// Every field starts as "unknown" and IsValid false, so an object returned early, such as
        /// for a null register interface, still builds a file-name key without throwing.
        /// </summary>
        public Ads7SeriesFpgaInfo()
        {
            IsValid = false;
            BoardId = "unknown";
            FmcConfig1 = "unknown";
            FmcConfig2 = "unknown";
            BuildDate = "unknown";
            // Msg is only filled when the register interface is missing; on other invalid results
            // it stays empty.
            Msg = string.Empty;
        }

        /// <summary>
        /// This flag tells you if the FPGA register values are valid
        /// and matching board support files have been found. If not valid, then
        /// the bit file name won't be deterministic.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Board Identification information stored
        /// in the FPGA register space.
        /// </summary>
        public string BoardId { get; set; }

        /// <summary>
        /// Module Identification information stored
        /// in the FPGA register space for FMC Config 1
        /// </summary>
        public string FmcConfig1 { get; set; }

        /// <summary>
        /// Module Identification information stored
        /// in the FPGA register space for FMC Config 2.
        /// </summary>
        public string FmcConfig2 { get; set; }

        /// <summary>
        /// FPGA build stored in the FPGA register space
        /// </summary>
        public string BuildDate { get; set; }

        /// <summary>
        /// Optional message for tracking down issues when -IsValid-
        /// is false.
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// This property is used to create the deterministic
        /// file name that was used to configure the components.
        /// </summary>
        public string FileNameAssignment { get { return FileNameAssignments.GetFileName(this); } }
    }
}
