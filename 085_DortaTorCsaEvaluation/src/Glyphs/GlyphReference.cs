namespace DortaTor.Csa.Evaluation.Glyphs
{
    /// <summary>
    /// Class: GlyphReference
    /// Description: Defines the constant references to the Unicode Characters to use when loading glyphs for the UI
    /// </summary>
    public static class GlyphReference
    {
        /// <summary>
        /// Gets the unicode character for the play icon
        /// </summary>
        public const string PlayIcon = "e200";

        /// <summary>
        /// Gets the unicode characters for the stop icon
        /// </summary>
        public const string StopIcon = "e202";

        /// <summary>
        /// Gets the unicode characters for the reload icon
        /// </summary>
        public const string ReloadIcon = "e103";

        /// <summary>
        /// Gets the unicode characters for the settings icon
        /// </summary>
        public const string SettingsIcon = "e13b";

        /// <summary>
        /// Gets the unicode character for the export icon.
        /// </summary>
        public const string ExportIcon = "e133";

        /// <summary>
        /// Gets the unicode character for the import icon.
        /// </summary>
        public const string ImportIcon = "e132";
        
        /// <summary>
        /// Gets the unicode characters for the clear icon
        /// </summary>
        public const string ClearIcon = "e11b";

        /// <summary>
        /// Gets the unicode characters for the button icon
        /// </summary>
        public const string Button = "e63d";

        /// <summary>
        /// Gets the unicode characters for the text file icon
        /// </summary>
        public const string TextFileIcon = "e908";

        /// <summary>
        /// Gets the unicode characters for the reset icon
        /// </summary>
        public const string ResetIcon = "e102";

        /// <summary>
        /// Gets the unicode characters for the small reset icon
        /// </summary>
        public const string SmallResetIcon = "e105";

        /// <summary>
        /// Gets the unicode characters for the delete icon
        /// </summary>
        public const string DeleteIcon = "e10C";

        /// <summary>
        /// Gets the unicode characters for the cancel icon
        /// </summary>
        public const string CancelIcon = "e115";

        /// <summary>
        /// Gets the unicode characters for the cancel outline icon
        /// </summary>
        public const string CancelOutlineIcon = "e116";

        /// <summary>
        /// Gets the unicode characters for the back icon
        /// </summary>
        public const string BackwardIcon = "e00B";

        /// <summary>
        /// Gets the unicode characters for the forward icon
        /// </summary>
        public const string ForwardIcon = "e009";

        /// <summary>
        /// Gets the unicode characters for the edit icon
        /// </summary>
        public const string EditIcon = "e10B";

        /// <summary>
        /// Gets the unicode characters for the check icon
        /// </summary>
        public const string CheckCircleIcon = "e11A";

        /// <summary>
        /// Gets the unicode characters for the check icon
        /// </summary>
        public const string CheckOutlineIcon = "e119";
    }
}
