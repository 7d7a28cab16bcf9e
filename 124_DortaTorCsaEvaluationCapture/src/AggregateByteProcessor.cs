using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Interfaces;

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Evaluation.Data.Enumerations;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// An <see cref="IByteProcessor{TParent}"/> for aggregating the output
    /// of multiple <see cref="IByteProcessor"/> instances.
    /// </summary>
    internal class AggregateByteProcessor : ByteProcessorBase, IByteProcessor<IDataCaptureDevice>
    {
        /// <summary>
        /// Gets or sets the parent data capture device.
        /// </summary>
        /// <seealso cref="DortaTor.Csa.Evaluation.Data.Interfaces.IByteProcessor" />
        public IDataCaptureDevice Parent
        {
            get
            {
                lock (LockObject)
                {
                    return ((IByteProcessor<object>)this).Parent as IDataCaptureDevice;
                }
            }
            set
            {
                lock (LockObject)
                {
                    ((IByteProcessor<object>)this).Parent = value;
                }
            }
        }

        /// <summary>
        /// Gets the list of <see cref="IByteProcessor"/> instances attached to this aggregator.
        /// </summary>
        /// <value>
        /// The list.
        /// </value>
        public IEnumerable<IByteProcessor> Processors =>
            targets
            .AsLocked(LockObject)
            .Select(t => t.Processor)
            .Distinct()
            .ToList();

        /// <summary>
        /// Each entry pairs a processor with its compiled tag filter. The same processor may be
        /// added more than once, so Processors applies Distinct.
        /// </summary>
        private List<ProcessorTarget> targets = new List<ProcessorTarget>();
        /// <summary>
        /// Null or empty means no filter has been chosen for the current packet or stream. The next
        /// DoProcessData call rebuilds it from the current tag.
        /// </summary>
        private List<ProcessorTarget> filteredTargets = null;
        private bool streamInProgress = false;

        /// <summary>
        /// Adds the specified processor.
        /// </summary>
        /// <param name="processor">The processor.</param>
        /// <param name="tagFilter">The tag filter.</param>
        /// <param name="redirect">
        /// If set, data matching this target will be redirected. This means
        /// all further targets will be ignored for this data.
        /// </param>
        public void Add(IByteProcessor processor, string tagFilter, bool redirect)
        {
            processor.AssertNotNull(nameof(processor));
            tagFilter.AssertNotNullOrEmpty(nameof(tagFilter));
            lock (LockObject)
            {
                // Only processors that also expose a typed Parent receive this aggregator's
                // parent. Processors of other types are added without one.
                processor.RunIfType<IByteProcessor<object>>(p => { p.Parent = Parent; });
                var target = new ProcessorTarget
                {
                    Processor = processor,
                    Filter = tagFilter.GetRegexFromCsv(RegexOptions.IgnoreCase),
                    Redirect = redirect
                };
                targets.Add(target);
            }
        }

        /// <summary>
        /// Removes the specified processor.
        /// </summary>
        /// <param name="processor">The processor.</param>
        public void Remove(IByteProcessor processor)
        {
            lock (LockObject)
            {
                // Every target with this processor is removed, because Add allows duplicates.
                // Removing from filteredTargets as well stops a stream in progress from feeding
                // the processor again.
                targets.RemoveAll(p => p.Processor == processor);
                if (filteredTargets != null)
                {
                    filteredTargets.RemoveAll(p => p.Processor == processor);
                }
            }
        }

        /// <summary>
        /// Performs the implementation specific Process Data.
        /// (Applies filters, passes on data to attached targets).
        /// </summary>
        /// <param name="data">The data.</param>
        protected override void DoProcessData(byte[] data)
        {
            data.AssertNotNull(nameof(data));
            // The filter is chosen once, on the first packet, and reused until the packet
            // completes or streaming stops. An empty match list is treated as unset, so a tag that
            // matches nothing is matched again on each packet.
            if (filteredTargets == null || filteredTargets.Count == 0)
            {
                // Filter based on first packet
                filteredTargets = targets.Where(t => t.Filter.IsMatch(Parent.GlobalCaptureSettings.CurrentTag)).ToList();

                // Redirect if needed
                var redirectTarget = filteredTargets.LastOrDefault(t => t.Redirect);
                if (redirectTarget != null)
                {
                    filteredTargets.Clear();
                    filteredTargets.Add(redirectTarget);
                }
            }

            // Check if streaming has started
            if (IsStreaming && !streamInProgress)
            {
                filteredTargets.ForEach(t => t.Processor.IsStreaming = true);
            }
            streamInProgress = IsStreaming;

            filteredTargets.ForEach(t => t.Processor.ProcessData(data));
        }

        /// <summary>
        /// Called when [process data completed].
        /// Clears the data filter if the packet is completely processed.
        /// </summary>
        protected override void OnProcessDataCompleted()
        {
            base.OnProcessDataCompleted();

            lock (LockObject)
            {
                // Clear the filter if currently only processing singleton
                if (!(IsStreaming && streamInProgress))
                {
                    filteredTargets = null;
                    streamInProgress = false;
                }
            }
        }

        /// <summary>
        /// Called when streaming has been stopped.
        /// </summary>
        protected override void OnStreamingStopped()
        {
            base.OnStreamingStopped();
            lock (LockObject)
            {
                // Only the consumers that were actually receiving the stream are switched back out
                // of streaming.
                filteredTargets?.ForEach(t => t.Processor.IsStreaming = false);
                filteredTargets = null;
                streamInProgress = false;
            }
        }

        private class ProcessorTarget
        {
            public IByteProcessor Processor { get; set; }
            public Regex Filter { get; set; }
            public bool Redirect { get; set; }
        }
    }
}
