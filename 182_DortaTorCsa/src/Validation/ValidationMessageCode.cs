namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Lists common types of validation errors
    /// </summary>
    public enum ValidationMessageCode
    {
        Unspecified,
        ValueRequired,
        ValueInvalid,
        ValueOutOfRange,
        ConverterNotAvailable,
        ValueTypeInvalid,
        UnknownProperty,
        /// <summary>
        /// Coerced reports that the input was replaced by an adjusted value, not rejected.
        /// </summary>
        Coerced,
        FileNotFound,
        DirectoryNotFound,
        ConversionError,
        DuplicateError,
        DeserializationError,
        MissingDependency,
        ComponentResolutionError,
        ParameterNotFound,
        InvalidXml,
        NotSupported,
        InvalidUri,
        InvalidSignature,
        /// <summary>
        /// Reported when access could not be obtained within the timeout.
        /// </summary>
        AccessTimeout,
        None,
        AccessDenied,
        DeviceOperation,
        Error,
        Exception,
        FileReadError,
        InternalValidationError,
        MissingFile,
        MissingPageGroupFile,
        MissingParameter,
        PluginResultsXmlLoad,
        UnassignedProperty,
        ValueNotIncrementallyValid,
        WizardLoad,
        XmlIncludeError,
        FactoryInstance,
        InvalidDeveloperDefinition,
        PluginFailedToLoad,
        IIONotSupported,
        InvalidSchema,
        Csa2004,
        ParameterValue,
        General,
        MissingRequiredItem,
        InconsistentSoftwareState,

        // Raised by the diagram blocks of the device views.
        PropertyOutOfValidRange,
        Custom,
        NonMatchingDevice,
        NoDevice,
        InvalidProperty,
        Critical,
        Frequency,
        DeviceValueOutOfRange,
        DesignTimePropertyValidation,
        InputNotNumeric,
        CannotBeNegative,
        BadInput,

        // Raised by the evaluation UI's script recorder, script nodes and component views.
        Failed,
        NotAvailable,
        PlatformExtensions,
        PluginDiscoveryProcess,

        // A prefix or unit override that the parameter's widget does not take.
        WidgetSuffixesNotSupported,
        // Raised by the board wizard controllers: a value missing from a lookup table.
        NotFoundInTable,
        Unknown = Unspecified,
        OutOfRange = ValueOutOfRange,
        InvalidParameterRange = ValueOutOfRange,
        InvalidParameterNumericType = InputNotNumeric,
        ValueDuplicated = DuplicateError,
        DefaultMessageCode = Unspecified,
    }
}
