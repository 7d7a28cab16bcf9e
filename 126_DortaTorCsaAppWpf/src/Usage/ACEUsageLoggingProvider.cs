using System;
using DortaTor.Csa.App.Profiling.Providers;
using DortaTor.Csa.App.Profiling.Interfaces;
using System.Diagnostics;

namespace DortaTor.Csa.App.Wpf.Usage
{
    public class ACEUsageLoggingProvider : TelemetryUsageLogger
    {
        #region Constructor

        /// <summary>
        /// The app id is chosen once, when the logger is constructed.
        /// </summary>
        public ACEUsageLoggingProvider(IUsageLoggingSettings settings)
            : base(settings, GetAppId(), TelemetryLogUrl)
        {
        }

        #endregion

        #region Azure Credentials

        private static readonly string TelemetryAppIdExternal = "";
        private static readonly string TelemetryAppIdInternal = "";
        private static readonly string TelemetryAppIdDevelopment = string.Empty;
        private static readonly string TelemetryAppIdTest = "";

        private static readonly string TelemetryLogUrl = "";

        #endregion

        #region Overridables

        /// <summary>
        /// The suffix distinguishes the databases used by this application:
        /// 1) The external database recording usage by our customers.
        /// 2) The internal database recording usage on the company network.
        /// 3) The database used for testing.
        /// 4) The database used for development builds or when running in the debugger.
        /// </summary>
        private readonly string tableNameSuffix = GetTableNameSuffix();

        protected override string GetTableName(IUsageMetric metric)
        {
            // For example, test mode gives "ACE-Application-Usage-testing", and an external
            // machine gives "ACE-Application-Usage".
            return "ACE-Application-Usage" + tableNameSuffix;
        }

        #endregion

        #region Private utility functions

        private static string GetTableNameSuffix()
        {
            var logName = String.Empty;
            // Order matters: a development build or attached debugger outranks test mode, and test
            // mode outranks internal. With none of these the suffix stays empty, which selects the
            // external table.
            if (RuntimeEnvironment.Build == BuildConfiguration.Development || System.Diagnostics.Debugger.IsAttached)
            {
                logName = "-debugging";
            }
            else if (RuntimeEnvironment.IsTestMode)
            {
                logName = "-testing";
            }
            else if (RuntimeEnvironment.IsComputerInternal)
            {
                logName = "-internal";
            }
            // The trace line shows which table was chosen, since the choice depends on runtime
            // conditions such as an attached debugger.
            DortaTor.Csa.Logging.TraceLogger.WriteLine(typeof(ACEUsageLoggingProvider).FullName + " is using table name suffix \"" + logName + "\" for application usage logging");
            return logName;
        }

        private static string GetAppId()
        {
            // These checks use install type first, unlike the table suffix checks. A Development
            // build on any other install outside test mode gets the test app id.
            if (RuntimeEnvironment.RunningDevelopmentInstall)
            {
                return TelemetryAppIdDevelopment;
            }
            else if (RuntimeEnvironment.RunningInternalInstall)
            {
                return TelemetryAppIdInternal;
            }
            else if (RuntimeEnvironment.IsTestMode)
            {
                return TelemetryAppIdTest;
            }
            //BuildConfiguration.Development builds, especially those run in the debugger,
            //are more likely to be used as responses to support requests
            else if (RuntimeEnvironment.Build == BuildConfiguration.Development)
            {
                return TelemetryAppIdTest;
            }
            else
            {
                return TelemetryAppIdExternal; //Default: External application id
            }
        }

        #endregion
    }
}
