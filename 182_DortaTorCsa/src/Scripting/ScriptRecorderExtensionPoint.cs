using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Scripting
{
    public class ScriptRecorderExtensionPoint : ExtensionPoint
    {
        #region Constructors and Destructor

         /// <summary>
         ///     Initializes a new instance of the <see cref="ScriptRecorderExtensionPoint" /> class.
         /// </summary>
         /// <param name="factory">Factory used to create new instances of <see cref="IScriptRecorder"/>.</param>
         /// <param name="scriptRecorders">Singleton script recorders providers by a founding plugin.</param>
        public ScriptRecorderExtensionPoint(IGenericFactory factory, IEnumerable<IScriptRecorder> scriptRecorders) : base(typeof(IScriptRecorder))
        {
            // A null argument fails here, before any field is set.
            factory.AssertNotNull(nameof(factory));
            scriptRecorders.AssertNotNull(nameof(scriptRecorders));

            this.factory = factory;

            // Add throws on a duplicate ScriptTypeId, so two founding recorders sharing an ID
            // abort construction.
            scriptRecorders.ForEach(r => singletonRecorders.Add(r.ScriptTypeId, r));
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
        ///     Gets an instance of <see cref="IScriptRecorder" /> with the specified extension ID.
        /// </summary>
        /// <param name="extensionId">Unique extension ID of the script recorders to get.</param>
        /// <returns>An instance of <see cref="IScriptRecorder" />; or <see langword="null" />, if none was found.</returns>
        public IScriptRecorder GetById(string extensionId)
        {
            // Try to retrieve any statically created recorder
            IScriptRecorder recorder;
            // Singletons win over configured extensions with the same ID and are returned without
            // going through the factory.
            if (singletonRecorders.TryGetValue(extensionId, out recorder))
            {
                return recorder;
            }

            // Then try for the configurable type (but only if the passed-in ID matches the whole ID)
            if (Extensions.Any(ext => ext.ExtensionId.EqualsIgnoreCase(extensionId))
                && ExceptionExtensions.TryExecute(() => recorder = factory.GetById<IScriptRecorder>(extensionId)))
            {
                // An exact match that the factory fails to build falls through to the suffix
                // search, which can then pick the same extension again.
                return recorder;   // Success!
            }

            // Partial ID specified, let's see if we find one that ends with the specified id and use it
            var expandedId = Extensions.FirstOrDefault(ext => ext.ExtensionId.EndsWithOrdinal(extensionId, true));
            // Only the first extension whose ID ends with the given text is used, so an ambiguous
            // suffix resolves by extension order.
            if (expandedId != null)
            {
                ExceptionExtensions.TryExecute(() => recorder = factory.GetById<IScriptRecorder>(expandedId.ExtensionId));

                // Null when the factory call failed; the failure is not retried with another
                // match.
                return recorder;
            }

            return recorder;   // Not found
        }

        /// <summary>
        ///     Releases an instance of <see cref="IScriptRecorder" />.
        /// </summary>
        /// <param name="scriptRecorder">The <see cref="IScriptRecorder" /> to be released.</param>
        /// <remarks>
        ///     This method must be called once for every instance retrieved using <see cref="GetById" />.
        /// </remarks>
        public void Release(IScriptRecorder scriptRecorder)
        {
            // NOTE: this will always keep at least these specified recorders in memory so outside classes
            // shouldn't hang onto a reference longer than needed.
            if (singletonRecorders.ContainsKey(scriptRecorder.ScriptTypeId))
            {
                // Singletons are keyed by ScriptTypeId, so any recorder reporting a singleton's
                // type ID is skipped here.
                return; // Never release singleton recorders
            }

            foreach (var weak in standardRecorders)
            {
                // Reference comparison; only the exact instance stored in the list matches.
                if (weak.Target == scriptRecorder)
                {
                    // Returning right after Remove keeps the enumeration from continuing over the
                    // changed list.
                    standardRecorders.Remove(weak);
                    return; // Don't keep a hard reference
                }
            }

            // Let the factory release it
            factory.Release(scriptRecorder);
        }

        #endregion

        #region Private/internal Members

        private readonly IGenericFactory factory;
        /// <summary>
        /// Weak references let tracked recorders be collected; entries whose Target is null are
        /// skipped when listing.
        /// </summary>
        private readonly List<WeakReference> standardRecorders = new List<WeakReference>();
        private readonly StringKeyDictionary<IScriptRecorder> singletonRecorders = new StringKeyDictionary<IScriptRecorder>();

        #endregion

        #region [Private/internal] Methods: ListRegisteredScriptTypeIds

        /// <summary>
        /// Maps script type ID to language. Later sources overwrite earlier ones, so singletons
        /// take priority, then configurations, then live tracked recorders.
        /// </summary>
        internal IDictionary<string, string> ListRegisteredScriptTypeIds()
        {
            StringKeyDictionary<string> ids = new StringKeyDictionary<string>();

            // ReSharper disable UseObjectOrCollectionInitializer
            standardRecorders.Select(t => t.Target as IScriptRecorder).Where(r => r != null)
                .ForEach(r => ids[r.ScriptTypeId] = r.ScriptLanguage);
            scriptRecorderConfigs.ForEach(kv => ids[kv.Key] = kv.Value.ScriptLanguage);
            singletonRecorders.Values.ForEach(r => ids[r.ScriptTypeId] = r.ScriptLanguage);
            // ReSharper restore UseObjectOrCollectionInitializer

            return ids;
        }

        #endregion

        #region [Private/internal] Methods: ListRegisteredScriptFilterEntries

        /// <summary>
        /// Same priority order as ListRegisteredScriptTypeIds, giving one file filter per script
        /// type ID.
        /// </summary>
        internal IDictionary<string, FilterEntry> ListRegisteredScriptFilterEntries()
        {
            StringKeyDictionary<FilterEntry> filterOptions = new StringKeyDictionary<FilterEntry>();

            // ReSharper disable UseObjectOrCollectionInitializer
            standardRecorders.Select(t => t.Target as IScriptRecorder).Where(r => r != null)
                .ForEach(r => filterOptions[r.ScriptTypeId] = r.FileFilter);
            // Builds a filter from the configured language and extensions; a configuration without
            // FileExtensions gets a filter with no extensions.
            scriptRecorderConfigs.ForEach(kv => filterOptions[kv.Key] = FilterEntry.Create(kv.Value.ScriptLanguage, (kv.Value.FileExtensions ?? Enumerable.Empty<string>()).ToArray()));
            singletonRecorders.Values.ForEach(r => filterOptions[r.ScriptTypeId] = r.FileFilter);
            // ReSharper restore UseObjectOrCollectionInitializer

            return filterOptions;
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
                    TraceLogger.WriteLine("WARNING: No configuration supplied for ScriptRecorder with ID={0}.", extension.ExtensionId);
                    return;
                }

                // The element must match the XmlRoot of ScriptRecorderExtensionConfiguration or
                // Deserialize throws and the catch logs it.
                var config = (ScriptRecorderExtensionConfiguration) extSerializer.Deserialize(node.CreateReader());
                // Add throws if the same extension ID is processed twice, and the event is then
                // not raised.
                scriptRecorderConfigs.Add(extension.ExtensionId, config);
                EventArgs.Empty.Raise(this, ref ScriptTypeIdsChanged);
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Failed to deserialize config for Script Recorder with id={0}.{1}{2}", extension.ExtensionId, Environment.NewLine, ex);
            }
        }

        /// <summary>
        /// Removing an unknown ID is harmless, yet the event is still raised and true is still
        /// returned.
        /// </summary>
        protected override bool DoRemoveExtension(Extension extension)
        {
            scriptRecorderConfigs.Remove(extension.ExtensionId);
            EventArgs.Empty.Raise(this, ref ScriptTypeIdsChanged);
            return true;
        }

        #endregion

        #region [Private/internal] Fields: extSerializer, scriptRecorderConfigs

        private readonly XmlSerializer extSerializer = new XmlSerializer(typeof(ScriptRecorderExtensionConfiguration));
        private readonly StringKeyDictionary<ScriptRecorderExtensionConfiguration> scriptRecorderConfigs = new StringKeyDictionary<ScriptRecorderExtensionConfiguration>();

        #endregion
    }
}
