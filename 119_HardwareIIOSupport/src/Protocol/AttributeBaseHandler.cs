/*
 * Reads or writes a single IIO attribute as a transaction. The abstract base resolves the
 * attribute while locking, from the device name, an optional channel name and the attribute name.
 * The generic read and write subclasses then act on that attribute in DoProtocolOperation. Lookup
 * runs only when no Attribute was assigned beforehand, and unlocking clears it, so the next lock
 * resolves it again. The non-generic subclasses fix the value type to string and carry fixed
 * context names.
 */
using System;
using System.Collections.Generic;

using DortaTor.Csa;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport.InfoClasses;

namespace Hardware.IIOSupport.Protocol
{
    public abstract class AttributeBaseHandler : IIOHandlerBase
    {
        /// <summary>
        /// These are the types a caller may put in ValueType; any other type, or null, makes
        /// OnLocked throw.
        /// </summary>
        private static readonly List<Type> SupportedTypes = new List<Type>
        {
            typeof(string),
            typeof(double),
            typeof(long),
            typeof(bool)
        };

        protected AttributeBaseHandler()
        {
        }

        [TransactionProperties]
        public IIOAttribute Attribute { get; set; }

        [TransactionProperties]
        public string DeviceName { get; set; }


        [TransactionProperties]
        public bool IsChannelAttribute { get; set; }

        [TransactionProperties]
        public string ChannelName { get; set; }

        [TransactionProperties]
        public string AttributeName { get; set; }

        /// <summary>
        /// Defaults to string, which matches the non-generic handlers; OnLocked only checks it
        /// against SupportedTypes, while reading and writing go through the generic argument T.
        /// </summary>
        [TransactionProperties]
        public Type ValueType { get; set; } = typeof(string);

        protected override void OnLocked()
        {
            base.OnLocked();

            // A preassigned Attribute skips both property validation and the name lookup.
            if(Attribute == null)
            {
                this.ValidateProperties();

                // A channel attribute is looked up by device, then channel, then name; if any
                // level is missing, for example an unknown ChannelName, the lookup returns null
                // and the assertion below turns that into an error.
                Attribute = this.IsChannelAttribute 
                    ? GetAttribute(this.DeviceName, this.ChannelName, this.AttributeName) 
                    : GetAttribute(this.DeviceName, this.AttributeName);

                Attribute.AssertNotNull("Attribute", "Attribute Operation failed: Could not find attribute " + this.AttributeName);
            }

            // Pause Tasks until operation completes
            this.ActiveContext.StopAllOperations();

            // This check comes after StopAllOperations, so an unsupported or null ValueType is
            // rejected only once operations are already paused.
            if (this.ValueType == null || !SupportedTypes.Contains(this.ValueType))
            {
                throw new ArgumentException($"Attribute operation failed: Supplied Value Type is not supported: {this.ValueType}");
            }
        }
        protected override void OnUnlocking()
        {
            base.OnUnlocking();
            // Clearing the attribute makes the next lock resolve it again, even if a caller had
            // assigned it directly.
            this.Attribute = null;
        }

        /// <summary>
        /// Only channel attributes need ChannelName; an empty string fails the same way as null.
        /// </summary>
        private void ValidateProperties()
        {
            this.DeviceName.AssertNotNullOrEmpty("DeviceName");
            this.AttributeName.AssertNotNullOrEmpty("AttributeName");

            if (this.IsChannelAttribute)
            {
                this.ChannelName.AssertNotNullOrEmpty("ChannelName");
            }
        }
    }

    public class ReadAttributeHandler<T> : AttributeBaseHandler, ITransactionResult<T> where T : IComparable<T>, IEquatable<T>
    {
        public ReadAttributeHandler()
        {
        }

        public T Result { get; private set; }

        protected override void DoProtocolOperation()
        {
            // The typed read comes from the attribute itself; the handler only stores it as
            // Result.
            this.Result = this.Attribute.Read<T>();
        }
    }

    /// <summary>
    /// The closed string form is what carries the fixed context name; the generic class has none.
    /// </summary>
    [ContextName("ReadAttributeHandler")]
    public class ReadAttributeHandler : ReadAttributeHandler<string>
    {
        public ReadAttributeHandler()
        {
        }
    }

    public class WriteAttributeHandler<T> : AttributeBaseHandler where T : IComparable<T>, IEquatable<T>
    {
        public WriteAttributeHandler()
        {
        }

        /// <summary>
        /// Not checked before writing; a default T, such as null for string, is passed straight to
        /// Write.
        /// </summary>
        public T WriteValue { get; set; }

        protected override void DoProtocolOperation()
        {
            try
            {
                this.Attribute.Write(this.WriteValue);
            }
            catch (Exception e)
            {
                // Write failures are logged and then passed on, so the transaction raises the
                // error.
                TraceLogger.WriteLine($"Failed to write value {this.WriteValue} to attribute: {this.Attribute.FileName}.\nError: {e}");
                throw;
            }
        }
    }

    [ContextName("WriteAttributeHandler")]
    public class WriteAttributeHandler : WriteAttributeHandler<string>
    {
        public WriteAttributeHandler()
        {
        }
    }
}
