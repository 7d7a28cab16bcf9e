/*
 * Sends usage metrics to a DynamoDB table, one PutItem request per metric, through a client built
 * in the constructor from explicit credentials and a region name. When either credential is empty,
 * no client is created and every send reports false. Send errors are traced, wrapped and
 * swallowed, so TryLogUsage reports failure as false instead of throwing. Subclasses can override
 * the table name and the attribute layout. Dispose releases the client and clears it, so later
 * sends also return false.
 */
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Providers;
using DortaTor.Csa.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.App.Profiling.AWS.Providers
{
    public class DynamoDBUsageLogger : UsageLoggingProviderBase
    {
        public DynamoDBUsageLogger(IUsageLoggingSettings settings, string accessKeyId, string secretAccessKey, string regionEndpointName)
            : base("DynamoDB Logger", settings)
        {
            settings.AssertNotNull(nameof(settings));

            // The trace message names a file under the profiling folder, but this class itself
            // writes nothing there.
            if (string.IsNullOrEmpty(accessKeyId) || string.IsNullOrEmpty(secretAccessKey))
                TraceLogger.WriteLine("No ID or Secret for AWS logging! Metrics will be logged in " + Path.Combine(ApplicationDataPathSettings.UsageProfilingFolder, GetType().Name + ".UnsentMetrics.xml") + " instead.");
            else
                Client = new AmazonDynamoDBClient(accessKeyId, secretAccessKey, ParseRegionEndpointName(regionEndpointName));
        }

        /// <summary>
        /// The client that is used to send the message to the AWS service.
        /// </summary>
        protected AmazonDynamoDBClient Client { get; private set; }

        protected override bool TryLogUsage(IUsageMetric metric)
        {
            try
            {
                // The error callback traces the exception and returns an InvalidOperationException
                // wrapping it; the catch below swallows that type, so a failed send falls through
                // to return false.
                return ExceptionExtensions.ThrowOnError(() =>
                {
                    // Client is null when credentials were missing or after Dispose.
                    if (Client == null)
                        return false;

                    Client.PutItem(new PutItemRequest(GetTableName(metric), PrepareData(metric)));
                    return true;
                }, ex =>
                {
                    TraceLogger.WriteLine($"Error sending metric to DynamoDB: {ex}");
                    return new InvalidOperationException("Error sending metric to DynamoDB", ex);
                });
            }
            catch (InvalidOperationException)
            {
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Client?.Dispose();
                // Clearing the reference makes later TryLogUsage calls return false instead of
                // using a disposed client.
                Client = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the name of the table to log the metric into
        /// </summary>
        protected virtual string GetTableName(IUsageMetric metric)
            => "Application-Usage";

        /// <summary>
        /// Prepares the attribute dictionary for saving the metric to the provider.
        /// </summary>
        /// <param name="metric">The IUsageMetric which is to be logged.</param>
        /// <returns>A dictionary of attribute values that contains the metric data.</returns>
        protected virtual Dictionary<string, AttributeValue> PrepareData(IUsageMetric metric)
        {
            Dictionary<string, AttributeValue> attributes = new Dictionary<string, AttributeValue>();
            attributes.Add("Metric", new AttributeValue(metric.Name));
            // Both timestamps are stored as strings in the round-trip "O" format, which keeps
            // fractional seconds and the offset.
            attributes.Add("Timestamp", new AttributeValue($"{metric.Timestamp:O}"));
            attributes.Add("TimestampUtc", new AttributeValue($"{metric.TimestampUtc:O}"));

            // Dictionary.Add throws ArgumentException on a repeated key, so a data item named
            // Metric, Timestamp or TimestampUtc, or two items with one name, make this throw.
            metric.Data.ForEach(d => attributes.Add(d.Name, new AttributeValue(d.Value)));

            return attributes;
        }

        private static RegionEndpoint ParseRegionEndpointName(string regionEndpointName)
        {
            regionEndpointName.AssertNotNullOrEmpty(nameof(regionEndpointName));
            // Four passes run in order, each case-insensitive: system name, display name, then
            // both with dashes removed. For example, "us-east-1" matches in the first pass and
            // "useast1" in the third.
            var endpoint = RegionEndpoint.EnumerableAllRegions.FirstOrDefault(r => r.SystemName.EqualsIgnoreCase(regionEndpointName));
            if (endpoint != null) return endpoint;

            endpoint = RegionEndpoint.EnumerableAllRegions.FirstOrDefault(r => r.DisplayName.EqualsIgnoreCase(regionEndpointName));
            if (endpoint != null) return endpoint;

            endpoint = RegionEndpoint.EnumerableAllRegions.FirstOrDefault(r => r.SystemName.Replace("-", string.Empty).EqualsIgnoreCase(regionEndpointName));
            if (endpoint != null) return endpoint;

            endpoint = RegionEndpoint.EnumerableAllRegions.FirstOrDefault(r => r.DisplayName.Replace("-", string.Empty).EqualsIgnoreCase(regionEndpointName));
            if (endpoint != null) return endpoint;


            // This exception leaves the constructor, so no logger is created for an unknown region
            // name.
            throw new ArgumentException("RegionEndpoint could not be located using the specified value '" + regionEndpointName + "'", nameof(regionEndpointName));
        }
    }
}
