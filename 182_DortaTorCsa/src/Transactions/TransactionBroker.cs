/*
 * Creates transactions through a generic factory and keeps one prototype per type and per name,
 * handing callers clones. Both Create overloads run under a single lock; on a miss they build the
 * prototype, attach the property parser, fill both caches, and return a clone whose context is
 * cleared. A standard transaction id is mapped to a name through the lookup and then takes the
 * name path. The extension-point hooks do nothing.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Transactions
{
    public class TransactionBroker : ExtensionPoint, ITransactionBroker
    {
        /// <summary>
        /// Shared instance built by the parameterless constructor, so its factory, lookup and
        /// parser are null; Empty returns this same object on every call.
        /// </summary>
        private static readonly TransactionBroker EmptyBroker = new TransactionBroker();

        private readonly IGenericFactory genericFactory;

        private readonly IStandardTransactionIdLookup stdTransactionLookup;

        private readonly TransactionPropertyParser transactionPropertyParser;

        private readonly object syncObj = new object();

        private readonly Dictionary<Type, Transaction> transactionCacheByType = new Dictionary<Type, Transaction>();

        /// <summary>
        /// Name keys are compared ignoring case with the invariant culture, so "Foo" and "foo" hit
        /// the same prototype.
        /// </summary>
        private readonly Dictionary<string, Transaction> transactionCacheById =
            new Dictionary<string, Transaction>(StringComparer.InvariantCultureIgnoreCase);

        public TransactionBroker(IGenericFactory genericFactory, IStandardTransactionIdLookup stdTransactionLookup,
            TransactionPropertyParser transactionPropertyParser)
            : base(typeof(Transaction))
        {
            this.genericFactory = genericFactory;
            this.stdTransactionLookup = stdTransactionLookup;
            this.transactionPropertyParser = transactionPropertyParser;
        }
        
        // this is for EmptyBroker only
        private TransactionBroker()
            : base(typeof(Transaction))
        {
        }

        public static ITransactionBroker Empty()
        {
            return EmptyBroker;
        }

        public T Create<T>() where T : Transaction
        {
            lock (this.syncObj)
            {
                // A hit returns a clone, never the cached prototype, so callers may change their
                // copy without affecting later creations.
                if (this.transactionCacheByType.TryGetValue(typeof(T), out Transaction result))
                {
                    return (T)Clone(result);
                }

                result = this.CreateTransactionInstance(null, () => this.genericFactory.Create<T>());
                result.Parser = this.transactionPropertyParser;
                this.transactionCacheByType[typeof(T)] = result;
                // Also cached under the concrete type with proxy types stripped, so a later Create
                // for that concrete type hits even when T here was a base type.
                this.transactionCacheByType[result.GetType().StripProxyTypes()] = result;
                // Keyed by the transaction's own Name so that Create by name finds the same
                // prototype.
                this.transactionCacheById[result.Name] = result;

                return (T)Clone(result);
            }
        }

        public T Create<T>(string name) where T : Transaction
        {
            lock (this.syncObj)
            {
                // The lookup is by name only, so the cast to T on a hit throws
                // InvalidCastException when the cached prototype is not a T.
                if (this.transactionCacheById.TryGetValue(name, out Transaction result))
                {
                    return (T)Clone(result);
                }

                result = this.CreateTransactionInstance(null, () => this.genericFactory.GetById<T>(name));
                result.Parser = this.transactionPropertyParser;
                this.transactionCacheByType[result.GetType().StripProxyTypes()] = result;
                // Both the requested name and the transaction's own Name become keys, since the
                // two may differ.
                this.transactionCacheById[name] = result;
                this.transactionCacheById[result.Name] = result;

                return (T)Clone(result);
            }
        }
        
        /// <summary>
        /// Clones the given transaction under the broker lock; the result is null when the clone is
        /// not a T, and its context is not cleared here.
        /// </summary>
        public T Copy<T>(Transaction toCopy)
            where T : Transaction
        {
            lock (this.syncObj)
            {
                return toCopy.Clone() as T;
            }
        }
        
        public Transaction Create(StandardTransactionId itemToCreate)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that the lookup does
            // not contain.
            var idToLoad = this.stdTransactionLookup.TransactionsDict[itemToCreate];

            return this.Create<Transaction>(idToLoad);
        }

        protected override void DoProcess(Extension extension)
        {
        }

        /// <summary>
        /// Removal always reports success; no state is held per extension.
        /// </summary>
        protected override bool DoRemoveExtension(Extension extension)
        {
            return true;
        }

        private Transaction Clone(Transaction instance)
        {
            instance.AssertNotNull(nameof(instance));
            instance = instance.Clone();
            if (instance is IContextAware contextAwareObject)
            {
                // Each returned copy starts with no context, whatever context the prototype
                // carries.
                contextAwareObject.Context = null;
            }

            return instance;
        }

        /// <summary>
        /// Both call sites pass null for instance, so create always runs.
        /// </summary>
        private Transaction CreateTransactionInstance(Transaction instance, Func<Transaction> create)
        {
            if (instance != null)
            {
                return instance;
            }

            instance = create();
            // Instances that do not implement IDisposable are released back to the factory right
            // after creation; disposable ones are kept without a release call.
            if (!typeof(IDisposable).IsAssignableFrom(instance.GetType()))
            {
                this.genericFactory.Release(instance);
            }

            return instance;
        }
    }
}
