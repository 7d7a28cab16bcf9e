using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DortaTor.Csa.Logging
{
    /// <summary>
    ///   This type allows external settings to enable or disable log calls
    /// </summary>
    public class MethodLoggingSettings : IMethodLoggingSettings
    {
        /// <summary>
        /// The actual setting.
        /// </summary>
        private readonly bool isEnabled;

        private bool isVerbose;

        private bool isActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodLoggingSettings"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower", Justification = "Reviewed")]
        public MethodLoggingSettings()
        {
            string setting = ConfigurationManager.AppSettings.Get("MethodLoggingEnabled") ?? "0";
            // Only the first character of the setting counts, lower-cased, so "Yes", "True" and
            // "1" all enable it while anything else, including an empty value, leaves it off; a
            // missing key falls back to "0".
            this.isEnabled = "1,y,t".Split(',').Contains(setting.Substring(0, Math.Min(1, setting.Length)).ToLower());
            // Method logging always starts inactive, even when configuration enables it, until a
            // caller sets IsActive.
            this.isActive = false;        
            setting = ConfigurationManager.AppSettings.Get("MethodLoggingVerbose") ?? "0";
            // Verbose is read with the same first-character rule, but unlike enabled it can be
            // changed later through the property.
            this.isVerbose = "1,y,t".Split(',').Contains(setting.Substring(0, Math.Min(1, setting.Length)).ToLower());
        }

        /// <summary>
        /// Gets a value indicating whether the method logging is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get { return this.isEnabled; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the logging shall be verbose.
        /// </summary>
        /// <value><c>true</c> if do verbose; otherwise, <c>false</c>.</value>
        public bool IsVerbose
        {
            get { return this.isVerbose; }
            set { this.isVerbose = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the logging is active ( if the logging is enabled ).
        /// </summary>
        /// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            get
            {
                // Both flags are checked, so a disabled configuration always reads as inactive
                // even if the field was set earlier.
                return this.isEnabled && this.isActive;
            }

            set
            {
                // Setting true has no effect when logging is disabled in configuration; the stored
                // flag stays false.
                this.isActive = this.IsEnabled && value;
            }
        }
    }
}
