/*
 * Checks that DynamoDBUsageLogger reports a metric it cannot deliver through UsageMetricSendFailed
 * and does not throw. It does this both when its client targets an endpoint that refuses the
 * connection and when it has no credentials and so no client. The override is set before either
 * logger is built and cleared in finally, so it stays out of other tests in the process.
 */
using System;
using DortaTor.Csa.App.Profiling.AWS.Providers;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using Xunit;

namespace DortaTor.Csa.App.Profiling.AWS.Providers.Tests
{
    public class DynamoDBUsageLoggerTests
    {
        [Fact]
        public void AMetricThatCannotBeSentIsReportedAsFailedAndStopsNothing()
        {
            // The DynamoDB endpoint is a port on this machine where nothing listens (the SDK's own setting).
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB", "http://127.0.0.1:9");
            try
            {
                foreach (var logger in new[]
                {
                    new DynamoDBUsageLogger(new OptedIn(), "key-id", "secret", "us-east-1"),
                    // Without credentials no client is made: nothing is sent.
                    new DynamoDBUsageLogger(new OptedIn(), null, null, null),
                })
                {
                    // Each logger is disposed before the next one is built.
                    using (logger)
                    {
                        IUsageMetric failed = null;
                        // Only the most recently failed metric is kept.
                        logger.UsageMetricSendFailed += (s, e) => failed = e.Data;
                        var launch = new ApplicationLaunchMetric();

                        logger.LogUsage(launch);
                        logger.LogUsage(new ApplicationExitMetric(launch));

                        // The exit metric is the last one logged, so it must be the last failure
                        // reported.
                        Assert.IsType<ApplicationExitMetric>(failed);
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB", null);
            }
        }

        /// <summary>
        /// The settings always report the user as opted in and ignore any attempt to change that,
        /// so the logger tries to send.
        /// </summary>
        private sealed class OptedIn : IUsageLoggingSettings
        {
            public string ApplicationName => "Test";
            public string ApplicationTheme => string.Empty;
            public string ApplicationVersion => "1.0";
            public string InstanceId => "1";
            public bool IsFirstUse => false;
            public bool IsPrivacyStatementNew => false;
            public string PrivacyStatementPath => string.Empty;
            public string UserId => "user";
            public bool UserOptedIn { get => true; set { } }
            public void Save()
            {
            }
        }
    }
}
