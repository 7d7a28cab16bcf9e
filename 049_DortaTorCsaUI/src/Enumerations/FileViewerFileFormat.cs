namespace DortaTor.Csa.UI.Enumerations
{
    /// <summary>
    /// The format of a file shown by the file viewer.
    /// </summary>
    public enum FileViewerFileFormat
    {
        Text,
        Rtf,
        Html,
        PlainText = Text,
    }
}
