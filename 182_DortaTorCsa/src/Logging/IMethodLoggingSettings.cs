namespace DortaTor.Csa.Logging
{
    /// <summary>
    /// This interface is used to enable or disable the method logging
    /// </summary>
    public interface IMethodLoggingSettings
    {
        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is verbose.
        /// </summary>
        /// <value><c>true</c> if this instance is verbose; otherwise, <c>false</c>.</value>
        bool IsVerbose { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        bool IsActive { get; set; }
	}
}
