/*
 * Keeps a process-wide table from StandardTransactionId values to transaction component names, and
 * registers the transaction infrastructure with Windsor. Installers name a component with
 * AddStandard, which routes through the static lookup on TransactionsInstaller. The container then
 * exposes that same object as IStandardTransactionIdLookup, so entries added before or after this
 * Install are visible to its consumers. The transaction manager is registered to start eagerly.
 */
using System;
using System.Collections.Generic;
using Castle.Facilities.Startable;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.StringConverters;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.App.Installers
{
    /// <summary>
    /// Maps each StandardTransactionId to at most one component name; entries are only added, never
    /// removed.
    /// </summary>
    internal class StandardTransactionIdLookup : IStandardTransactionIdLookup
    {
        private readonly Dictionary<StandardTransactionId, string> transactionsDict =
            new Dictionary<StandardTransactionId, string>();

        /// <summary>
        /// Standard Transaction dictionary.
        /// </summary>
        /// <value>
        /// The transactions dict.
        /// </value>
        public Dictionary<StandardTransactionId, string> TransactionsDict { get { return this.transactionsDict; } }

        /// <summary>
        /// Indexer.
        /// </summary>
        /// <value>
        /// The <see cref="System.String" />.
        /// </value>
        /// <param name="transactionName">Name of the transaction.</param>
        /// <returns>System.String.</returns>
        public string this[StandardTransactionId transactionName]
        {
            get
            {

                // Throws KeyNotFoundException when no type has been added for the id.
                return this.transactionsDict[transactionName];
            }
        }

        /// <summary>
        /// Adds the specified value.
        /// </summary>
        /// <param name="type">Type of item.</param>
        /// <param name="item">The item to add.</param>
        /// <returns>System.String.</returns>
        public string Add(Type type, StandardTransactionId item)
        {
            type.AssertParameterNotNull("type");
            string name = type.ComponentName();
            StandardTransactionId temp;

            // The last dot-separated part of the component name must match a StandardTransactionId
            // member exactly, case included, since ignoreCase is false. Only the parse is checked;
            // the parsed value is not compared with item.
            if (!Enum.TryParse(GetSimpleName(name), false, out temp))
            {
                string msg = string.Format(
                    "{0} is not in the standard transaction types collection",
                    type.Name);

                // The message is logged before the throw, so the failure is traced even if a
                // caller catches the exception.
                Logging.TraceLogger.WriteLine(msg);
                throw new ArgumentException(msg);
            }
            
            // An id can be added once, and a second Add for it throws. Because the lookup is
            // static, this includes running an installer's Install a second time.
            if (!this.transactionsDict.ContainsKey(item))
            {
                this.transactionsDict.Add(item, name);
            }
            else
            {
                throw new ArgumentException(
                    string.Format(
                        "{0} enumeration for type {1} has already been registered in the dictionary!",
                        item.ToString(),
                        name));
            }

            // Returning the name lets the caller pass it straight to Named.
            return name;
        }

        private string GetSimpleName(string name)
        {
            string retVal = name;

            // Example: for "A.B.GetDevices" the last dot is at index 3, so Substring(4) gives
            // "GetDevices". A name without a dot is returned unchanged, and one ending in a dot
            // gives an empty string.
            if (name.Contains("."))
            {
                int idx = name.LastIndexOf(".");
                retVal = name.Substring(idx + 1);
            }

            return retVal;
        }
    }

    internal static class TransactionInstallerExtensions
    {

        /// <summary>
        /// Adds the standard.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="item">The item.</param>
        /// <returns>System.String.</returns>
        public static string AddStandard(this Type type, StandardTransactionId item)
        {
            // Delegates to the static lookup, so every installer that calls this writes into the
            // same shared table.
            return TransactionsInstaller.StandardTransactionIdLookup.Add(type, item);
        }
    }

    public sealed class TransactionsInstaller : IWindsorInstaller
    {
        /// <summary>
        /// Created once with the type and shared by the AddStandard extension and the container
        /// registration below.
        /// </summary>
        internal static StandardTransactionIdLookup StandardTransactionIdLookup { get; } = new StandardTransactionIdLookup();

        /// <summary>
        /// Registers components and subsystems in the <paramref name="container" />.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="store">Configuration information.</param>
        /// <exception cref="ArgumentNullException">container</exception>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // string converters
            container.Register(
                Component.For<IStringConverter>().ImplementedBy<InputRangeStringConverter>()
                    .Named("StringConverters.InputRangeStringConverter")
                    .LifeStyle.Transient
                );

            container.Register(
                Component.For<TransactionPropertyParser>()
                    .Named("TransactionPropertyParser")
                    .LifestyleSingleton()
                );

            // Registers the existing instance, so the container neither creates nor replaces it.
            container.Register(
                Component.For<IStandardTransactionIdLookup>().Instance(StandardTransactionIdLookup)
                .LifestyleSingleton()
                );

            // TransactionBroker is another ExtensionPoint, and one singleton serves both it and
            // ITransactionBroker.
            container.Register(
                Component.For<ExtensionPoint, ITransactionBroker>().ImplementedBy<TransactionBroker>().LifestyleSingleton()
                );

            // Start marks the manager for the Startable facility, which creates it as soon as its
            // dependencies can be resolved instead of on first request. That facility must be
            // added to the container for this to take effect.
            container.Register(
                Component.For<TransactionManager>().LifestyleSingleton().Start()
                );
        }
    }
}
