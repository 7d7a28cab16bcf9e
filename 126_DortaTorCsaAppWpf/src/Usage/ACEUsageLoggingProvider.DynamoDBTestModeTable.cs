/*
 * Sends every usage metric logged through the DynamoDB usage logger to one table, chosen by
 * whether test mode is set.
 */
using DortaTor.Csa.App.Profiling.AWS.Providers;
using DortaTor.Csa.App.Profiling.Interfaces;

namespace DortaTor.Csa.App.Wpf.Usage
{
    public class ACEUsageLoggingProvider : DynamoDBUsageLogger
    {
        #region Overriden Methods

        protected override string GetTableName(IUsageMetric metric)
        {
            // The metric argument is ignored, so the LoggerTest flag alone picks the table.
            return LoggerTest ? this.LoggerTestUsageTableName : this.UsageTableName;
        }

        #endregion
    }
}
