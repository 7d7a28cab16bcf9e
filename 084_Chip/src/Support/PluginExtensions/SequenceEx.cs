/*
 * Wraps one device sequence transaction, looked up by id or by name on an IDevice or an
 * IDeviceExChip. Set, Run and TryThrow each return the same wrapper, so calls can be chained.
 * IsValid becomes true only when the lookup succeeds and yields a non-null transaction; otherwise
 * Transaction stays null.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Support.PluginExtensions
{
    public class SequenceEx
    {
        public DeviceSequenceTransaction Transaction { get; set; }

        /// <summary>
        /// Has no setter, so only the constructors decide it, and assigning Transaction later does
        /// not change it.
        /// </summary>
        public bool IsValid { get; }

        public SequenceEx(IDevice chip, DeviceSequenceId id)
        {
            DeviceSequenceTransaction transaction;
            if (chip.Sequences.TryGetSequence(id, out transaction))
            {
                if (transaction != null)
                {
                    Transaction = transaction;
                    IsValid = true;
                }
            }
        }

        public SequenceEx(IDevice chip, string name)
        {
            DeviceSequenceTransaction transaction;
            if (chip.Sequences.TryGetSequence(name, out transaction))
            {
                if (transaction != null)
                {
                    Transaction = transaction;
                    IsValid = true;
                }
            }
        }

        public SequenceEx(IDeviceExChip chip, DeviceSequenceId id)
        {
            DeviceSequenceTransaction transaction;
            if (chip.Sequences.TryGetSequence(id, out transaction))
            {
                if (transaction != null)
                {
                    Transaction = transaction;
                    IsValid = true;
                }
            }
        }

        public SequenceEx(IDeviceExChip chip, string name)
        {
            DeviceSequenceTransaction transaction;
            if (chip.Sequences.TryGetSequence(name, out transaction))
            {
                if (transaction != null)
                {
                    Transaction = transaction;
                    IsValid = true;
                }
            }
        }

        /// <summary>
        /// Passes the value to the transaction's TryConfigure by parameter name. Unlike Run, it
        /// does not check IsValid, so it needs a found sequence.
        /// </summary>
        public SequenceEx Set(string name, object value)
        {
            Transaction.TryConfigure(name, value);
            return this;
        }

        public SequenceEx Run()
        {
            // When no sequence was found, Run does nothing and still returns the wrapper, so a
            // chain continues.
            if (IsValid)
            {
                TransactionManager.ExecuteTransaction(Transaction);
            }
            return this;
        }

        public SequenceEx TryThrow()
        {
            // Like Set, this reaches Transaction without checking IsValid.
            Transaction.TryThrow();
            return this;
        }
    }
}
