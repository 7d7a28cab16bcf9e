/*
 * Holds a device's sequence transactions in a list, plus a map from standard role to sequence for
 * every role except Custom. InitSequences creates sequences by name and hands each one to Add,
 * which binds it to the device and subscribes to its Finished and Error events; the collection
 * raises those events again. Lookups by name check sequence names first and fall back to the role
 * map, all under the list's lock. Dispose unsubscribes and empties both stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Devices.Sequences
{
    /// <summary>
    /// The sequences of a device, made from the &lt;Sequence&gt; references of its XML and found by name or role.
    /// </summary>
    public class ConfigurableSequenceCollection : IDeviceSequenceCollection, IDisposable
    {
        private readonly List<DeviceSequenceTransaction> sequences = new List<DeviceSequenceTransaction>();
        /// <summary>
        /// When a second sequence is added with the same role, the role maps to the later one; the
        /// earlier one stays in the list.
        /// </summary>
        private readonly Dictionary<DeviceSequenceId, DeviceSequenceTransaction> byId = new Dictionary<DeviceSequenceId, DeviceSequenceTransaction>();

        public event EventHandler<TransactionEventArgs> SequenceFinished;

        public event EventHandler<TransactionEventArgs> SequenceError;

        /// <summary>
        /// Creates the referenced sequences through the transaction broker and sets the device as their context;
        /// a device whose XML names no sequence (null) has none.
        /// </summary>
        public void InitSequences(IDevice device, IEnumerable<DeviceSequenceReference> references)
        {
            foreach (var reference in references ?? Enumerable.Empty<DeviceSequenceReference>())
            {
                DeviceSequenceTransaction sequence;
                try
                {
                    sequence = TransactionManager.TransactionBroker.Create<DeviceSequenceTransaction>(reference.Name);
                }
                catch (Exception ex)
                {
                    // A sequence that cannot be created is logged and skipped, so the rest still
                    // load.
                    TraceLogger.WriteLine("Could not create sequence " + reference.Name + ": " + ex.Message);
                    continue;
                }

                this.Add(reference.Id, sequence, device);
            }
        }

        /// <summary>
        /// Adds a sequence under a standard role (Custom for none) and sets the device as its context.
        /// </summary>
        public void Add(DeviceSequenceId id, DeviceSequenceTransaction sequence, IDevice device)
        {
            sequence.AssertNotNull(nameof(sequence));
            sequence.Context = device;
            sequence.SequenceId = id;
            sequence.Finished += this.SequenceOnFinished;
            sequence.Error += this.SequenceOnError;
            lock (this.sequences)
            {
                this.sequences.Add(sequence);
                // Custom sequences are reachable only by name or by enumeration.
                if (id != DeviceSequenceId.Custom)
                {
                    this.byId[id] = sequence;
                }
            }
        }

        public bool TryGetSequence(string name, out DeviceSequenceTransaction sequence)
        {
            // Leading @ signs are ignored on both sides and case does not matter; if no name
            // matches, text naming a role is looked up in the role map, so "@writegpios" finds the
            // WriteGpios sequence even when its name differs.
            var bare = name?.TrimStart('@');
            lock (this.sequences)
            {
                sequence = this.sequences.FirstOrDefault(s => string.Equals(s.Name.TrimStart('@'), bare, StringComparison.OrdinalIgnoreCase));
                if (sequence == null && Enum.TryParse(bare, true, out DeviceSequenceId id) && id != DeviceSequenceId.Custom)
                {
                    this.byId.TryGetValue(id, out sequence);
                }
            }

            return sequence != null;
        }

        public bool TryGetSequence(DeviceSequenceId sequenceId, out DeviceSequenceTransaction sequence)
        {
            lock (this.sequences)
            {
                return this.byId.TryGetValue(sequenceId, out sequence);
            }
        }

        public bool IsSupported(DeviceSequenceId sequenceId) => this.TryGetSequence(sequenceId, out _);

        public bool IsSupported(string name) => this.TryGetSequence(name, out _);

        public IEnumerator<DeviceSequenceTransaction> GetEnumerator()
        {
            lock (this.sequences)
            {
                // Returns an enumerator over a copy, so callers can enumerate while sequences are
                // added.
                return this.sequences.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        public void Dispose()
        {
            lock (this.sequences)
            {
                foreach (var sequence in this.sequences)
                {
                    sequence.Finished -= this.SequenceOnFinished;
                    sequence.Error -= this.SequenceOnError;
                }

                this.sequences.Clear();
                this.byId.Clear();
            }
        }

        /// <summary>
        /// Forwards a sequence's Finished event with that sequence as sender.
        /// </summary>
        private void SequenceOnFinished(object sender, TransactionEventArgs e) => e.Raise(sender, ref this.SequenceFinished);

        private void SequenceOnError(object sender, TransactionEventArgs e) => e.Raise(sender, ref this.SequenceError);
    }
}
