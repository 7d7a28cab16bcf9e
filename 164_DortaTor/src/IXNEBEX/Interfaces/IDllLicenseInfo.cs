namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides a way to retreive a string of the license text so that the
    /// IXNEBEX.Controller.dll can produce the CopyrightInformation.txt file to be included
    /// as a part in all Pattern Studio distributions.
    /// </summary>
    public interface IDllLicenseInfo
    {
        /// <summary>
        /// Retrieves a string of the license text to be written to the Copyright.txt file.
        /// </summary>
        string LicenseText { get; }
    }
}
