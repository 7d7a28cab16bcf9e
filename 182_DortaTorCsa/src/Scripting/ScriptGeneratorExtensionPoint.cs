using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    ///     Provides common offline operations for script generators.
    /// </summary>
    public class ScriptGeneratorExtensionPoint : ExtensionPoint
    {
        #region Constructors and Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="ScriptGeneratorExtensionPoint" /> class.
        /// </summary>
        /// <param name="factory">Factory used to create new instances of <see cref="IScriptGenerator"/>.</param>
        /// <param name="generators">Singleton <see cref="IScriptGenerator"/> extensions provided by a founding plugin.</param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="factory" /> is a null reference.</para>
        ///     <para>- or -</para>
        ///     <para><paramref name="generators" /> is a null reference.</para>
        /// </exception>
        public ScriptGeneratorExtensionPoint(IGenericFactory factory, IEnumerable<IScriptGenerator> generators)
            : base(typeof(IScriptGenerator))
        {
            // A null argument fails here, before any field is set.
            factory.AssertNotNull(nameof(factory));
            generators.AssertNotNull(nameof(generators));

            this.factory = factory;

            // Add throws on a duplicate ScriptTypeId, so two founding generators sharing an ID
            // abort construction.
            generators.ForEach(g => singletonGenerators.Add(g.ScriptTypeId, g));
        }

        #endregion

        #region [Public] Events: ScriptTypeIdsChanged

        /// <summary>
        ///     Event raised when the set of registered script type IDs changes.
        /// </summary>
        public event EventHandler ScriptTypeIdsChanged;

        #endregion

        #region [Public] Methods: GetById, Release

        /// <summary>
        ///     Gets an instance of <see cref="IScriptGenerator" /> with the specified extension ID.
        /// </summary>
        /// <param name="extensionId">Unique extension ID of the script generator to get.</param>
        /// <returns>An instance of <see cref="IScriptGenerator" />; or <see langword="null" />, if none was found.</returns>
        public IScriptGenerator GetById(string extensionId)
        {
            // Try to retrieve any statically created generator
            IScriptGenerator generator;
            // Singletons win over configured extensions with the same ID and are returned without
            // going through the factory.
            if (singletonGenerators.TryGetValue(extensionId, out generator))
            {
                return generator;
            }

            // Then try for the configurable type (but only if the passed-in ID matches the whole ID)
            if (Extensions.Any(ext => ext.ExtensionId.EqualsIgnoreCase(extensionId))
                && ExceptionExtensions.TryExecute(() => generator = factory.GetById<IScriptGenerator>(extensionId)))
            {
                // An exact match that the factory fails to build falls through to the suffix
                // search, which can then pick the same extension again.
                return generator;   // Success!
            }

            // Partial ID specified, let's see if we find one that ends with the specified id and use it
            var expandedId = Extensions.FirstOrDefault(ext => ext.ExtensionId.EndsWithOrdinal(extensionId, true));
            // Only the first extension whose ID ends with the given text is used, so an ambiguous
            // suffix resolves by extension order.
            if (expandedId != null)
            {
                ExceptionExtensions.TryExecute(() => generator = factory.GetById<IScriptGenerator>(expandedId.ExtensionId));

                // Null when the factory call failed; the failure is not retried with another
                // match.
                return generator;
            }

            return generator;   // Not found
        }
        /// <summary>
        ///     Releases an instance of <see cref="IScriptGenerator" />.
        /// </summary>
        /// <param name="generator">The <see cref="IScriptGenerator" /> to be released.</param>
        /// <remarks>
        ///     This method must be called once for every instance retrieved using <see cref="GetById" />.
        /// </remarks>
        public void Release(IScriptGenerator generator)
        {
            // NOTE: this will always keep at least these specified generators in memory so outside classes
            // shouldn't hang onto a reference longer than needed.
            if (singletonGenerators.ContainsKey(generator.ScriptTypeId))
            {
                // Singletons are keyed by ScriptTypeId, so any generator reporting a singleton's
                // type ID is skipped here, even one made by the factory.
                return; // Never release singleton generators
            }

            foreach (var weak in standardGenerators)
            {
                // Reference comparison; only the exact instance stored in the list matches.
                if (weak.Target == generator)
                {
                    // Returning right after Remove keeps the enumeration from continuing over the
                    // changed list.
                    standardGenerators.Remove(weak);
                    return; // Don't keep a hard reference
                }
            }

            // Let the factory release it
            factory.Release(generator);
        }

        #endregion

        #region Private/internal Members

        private readonly IGenericFactory factory;
        /// <summary>
        /// Weak references let tracked generators be collected; entries whose Target is null are
        /// skipped when listing.
        /// </summary>
        private readonly List<WeakReference> standardGenerators = new List<WeakReference>();
        private readonly StringKeyDictionary<IScriptGenerator> singletonGenerators = new StringKeyDictionary<IScriptGenerator>();

        #endregion

        #region [Private/internal] Methods: ListRegisteredScriptTypeIds

        /// <summary>
        /// Maps script type ID to language. Later sources overwrite earlier ones, so singletons
        /// take priority, then configurations, then live tracked generators.
        /// </summary>
        internal IDictionary<string, string> ListRegisteredScriptTypeIds()
        {
            StringKeyDictionary<string> ids = new StringKeyDictionary<string>();

            // ReSharper disable UseObjectOrCollectionInitializer
            standardGenerators.Select(t => t.Target as IScriptGenerator).Where(g => g != null)
                .ForEach(g => ids[g.ScriptTypeId] = g.ScriptLanguage);
            // Configurations are keyed by extension ID, not by a generator's ScriptTypeId.
            scriptGeneratorConfigs.ForEach(kv => ids[kv.Key] = kv.Value.ScriptLanguage);
            singletonGenerators.Values.ForEach(g => ids[g.ScriptTypeId] = g.ScriptLanguage);
            // ReSharper restore UseObjectOrCollectionInitializer

            return ids;
        }

        #endregion

        #region [Private/internal] Methods: DoProcess, DoRemoveExtension

        /// <summary>
        /// Reads the extension's XML settings into a cached configuration; a failure is logged and
        /// the extension stays without a configuration.
        /// </summary>
        protected override void DoProcess(Extension extension)
        {
            // Cache stuff here
            try
            {
                var node = extension.ExtensionConfiguration.Element;
                if (node == null)
                {
                    TraceLogger.WriteLine("WARNING: No configuration supplied for Script Generator with ID={0}.", extension.ExtensionId);
                    return;
                }

                // The element must match the XmlRoot of ScriptGeneratorExtensionConfiguration or
                // Deserialize throws and the catch logs it.
                var config = (ScriptGeneratorExtensionConfiguration) extSerializer.Deserialize(node.CreateReader());
                // Add throws if the same extension ID is processed twice, and the event is then
                // not raised.
                scriptGeneratorConfigs.Add(extension.ExtensionId, config);
                EventArgs.Empty.Raise(this, ref ScriptTypeIdsChanged);
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Failed to deserialize config for Script Generator with id={0}.{1}{2}", extension.ExtensionId, Environment.NewLine, ex);
            }
        }

        /// <summary>
        /// Removing an unknown ID is harmless, yet the event is still raised and true is still
        /// returned.
        /// </summary>
        protected override bool DoRemoveExtension(Extension extension)
        {
            scriptGeneratorConfigs.Remove(extension.ExtensionId);
            EventArgs.Empty.Raise(this, ref ScriptTypeIdsChanged);
            return true;
        }

        #endregion

        #region [Private/internal] Fields: extSerializer, scriptGeneratorConfigs

        private readonly XmlSerializer extSerializer = new XmlSerializer(typeof(ScriptGeneratorExtensionConfiguration));
        private readonly StringKeyDictionary<ScriptGeneratorExtensionConfiguration> scriptGeneratorConfigs = new StringKeyDictionary<ScriptGeneratorExtensionConfiguration>();

        #endregion
    }
}
