namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Possible errors that can result from register read/write operations.
    /// </summary>
    public enum RegisterOperationError
    {
        /// <summary>
        /// A negative value was passed in as data for a register write for an unsigned register.
        /// </summary>
        DataMustBeUnsigned = 0,

        /// <summary>
        /// Could not fill in the data for a provided register when calling ReadRegister(s).
        /// </summary>
        ReadDataMissingOrInvalid = 1,

        /// <summary>
        /// The register width is not supported.
        /// </summary>
        RegisterWidthNotSupported = 2,

        /// <summary>
        /// Register address not found.
        /// </summary>
        RegisterAddressNotFound = 3,
    }
}
