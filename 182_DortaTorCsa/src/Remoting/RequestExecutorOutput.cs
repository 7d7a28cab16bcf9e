namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Provides the supported output format.
    /// </summary>
    public enum RequestExecutorOutput
    {
        /// <summary>
        /// Text is the first value and so the default for an unset field.
        /// </summary>
        Text,
        Xml
    }
}
