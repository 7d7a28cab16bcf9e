/*
 * Usage logger whose DynamoDB table name comes from the UsageTableName app setting.
 */
using System.Configuration;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.AWS.Providers;

namespace DortaTor.Csa.App.Wpf.Usage
{
    public class ACEUsageLoggingProvider : DynamoDBUsageLogger
    {
        /// <summary>
        /// Ignores the metric, so every metric goes to the same table; a missing key yields null.
        /// </summary>
        protected override string GetTableName(IUsageMetric metric)
        {
            return GetConfiguredTableName();
        }
        private static string GetConfiguredTableName()
        {
            return ConfigurationManager.AppSettings["UsageTableName"];
        }
    }
}
