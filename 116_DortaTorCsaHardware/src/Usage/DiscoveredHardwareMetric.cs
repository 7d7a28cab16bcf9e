/*
 * Builds a usage metric for a physically attached controller found by a finder, and logs each
 * distinct finder, hardware and category combination once per process. LogDiscoveredHardware skips
 * virtual or unattached items. It then checks a static list under a lock for a matching metric,
 * creates and records a new one, and logs it outside the lock.
 */
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Hardware.Usage
{
    /// <summary>
    /// Usage metric that is sent when a hardware (attached, physically plugged in) is found.
    /// </summary>
    class DiscoveredHardwareMetric : UsageMetricBase
    {
        private static readonly object LockObj = new object();
        /// <summary>
        /// Every metric logged so far, shared by all instances and only read or extended under
        /// LockObj; it grows by one entry per distinct combination and is never cleared.
        /// </summary>
        private static readonly List<DiscoveredHardwareMetric> SentMetrics = new List<DiscoveredHardwareMetric>();
        private readonly string finderName;
        private readonly string hardwareId;
        private readonly ControllerAttachmentCategory attachmentCategory;


        /// <summary>
        /// Constructor
        /// </summary>
        public DiscoveredHardwareMetric(string finderName, ControllerItem item) : base("DiscoveredHardware")
        {
            finderName.AssertNotNullOrEmpty(nameof(finderName));
            item.AssertNotNull(nameof(item));

            this.finderName = finderName;
            this.hardwareId = item.HardwareId;
            this.attachmentCategory = item.AttachmentCategory;

            this.SetMeasure("FinderName", finderName);
            this.SetMeasure("HardwareId", hardwareId);
            this.SetMeasure("AttachmentCategory", $"{attachmentCategory}");
            // Missing component info yields empty strings rather than null measures.
            this.SetMeasure("ControllerName", item.ControllerComponentInfo?.Name ?? "");
            this.SetMeasure("ControllerDescription", item.ControllerComponentInfo?.Description ?? "");
        }

        internal static void LogDiscoveredHardware(IControllerFinder finder, ControllerItem item)
        {

            if (item.AttachmentCategory == ControllerAttachmentCategory.Virtual ||
                item.AttachmentState != ControllerAttachmentState.Attached)
            {
                return; // don't track virtual devices only physical hardware
            }

            DiscoveredHardwareMetric metric;
            string finderName;
            lock (LockObj)
            {
                // The finder is keyed by its runtime type's full name, so two instances of the
                // same finder class count as one.
                finderName = finder.GetType().FullName;
                // The same device found by two different finder types matches no entry and is
                // logged twice.
                if (SentMetrics.Any(m =>
                m.finderName == finderName &&
                m.hardwareId == item.HardwareId &&
                m.attachmentCategory == item.AttachmentCategory))
                {
                    return; // already sent this one, don't send again.
                }
                metric = new DiscoveredHardwareMetric(finderName, item);
                // Recording inside the lock means a concurrent call for the same item finds it and
                // returns.
                SentMetrics.Add(metric);
            }
            // Logging runs after the lock is released, so the logger call does not block other
            // discoveries.
            UsageLogger.LogUsage(metric);
        }
    }
}
