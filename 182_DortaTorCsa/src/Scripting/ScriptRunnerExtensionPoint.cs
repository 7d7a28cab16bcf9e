/*
 * Resolves script runners by id and keeps the registry of script types offered for execution.
 * Runners come from three sources: singletons passed to the constructor, configurations
 * deserialized from extension XML in DoProcess, and fresh StandardScriptRunner instances made by
 * GetById when no other source matches. GetById tries these in a fixed order, and Release undoes
 * what GetById did, so runners should go back through Release. The listing methods merge all three
 * sources into dictionaries keyed by type id, language or file extension. ScriptTypeIdsChanged
 * fires whenever a configuration is added or removed.
 */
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
    public class ScriptRunnerExtensionPoint : ExtensionPoint
    {
        private readonly IGenericFactory factory;

        /// <summary>
        /// Fallback runners are held only weakly, so those their callers drop can be collected; the
        /// listing methods skip entries whose Target is already null.
        /// </summary>
        private readonly List<WeakReference> standardRunners = new List<WeakReference>();
        /// <summary>
        /// Keyed by each runner's ScriptTypeId, so a singleton is found by its type id rather than
        /// by an extension id.
        /// </summary>
        private readonly StringKeyDictionary<IScriptRunner> singletonRunners = new StringKeyDictionary<IScriptRunner>();
        private readonly XmlSerializer extSerializer = new XmlSerializer(typeof(ScriptRunnerExtensionConfiguration));

        public event EventHandler ScriptTypeIdsChanged;

        /// <summary>
        /// Keyed by the last dot-separated segment of the extension id, so an extension
        /// "A.B.Python" is stored under "Python".
        /// </summary>
        private readonly StringKeyDictionary<ScriptRunnerExtensionConfiguration> scriptRunnerConfigs = new StringKeyDictionary<ScriptRunnerExtensionConfiguration>();

        public ScriptRunnerExtensionPoint(IGenericFactory factory, IEnumerable<IScriptRunner> scriptRunners)
            : base(typeof(IScriptRunner))
        {
            factory.AssertNotNull("factory");
            scriptRunners.AssertNotNull("scriptRunners");

            this.factory = factory;
            scriptRunners.ForEach(r => singletonRunners.Add(r.ScriptTypeId, r));
        }

        public IScriptRunner GetById(string extensionId)
        {
            IScriptRunner runner = null;

            // is the script a singleton?
            if (singletonRunners.TryGetValue(extensionId, out runner))
                return runner;

            // is the specified script runner a constructed one?
            if (Extensions.Any(ext => ext.ExtensionId.EqualsIgnoreCase(extensionId)) &&
                ExceptionExtensions.TryExecute(() =>
                {
                    // The factory result is returned only when TryExecute reports success;
                    // otherwise the search goes on to the suffix match.
                    runner = factory.GetById<IScriptRunner>(extensionId);
                }))
            {
                return runner;
            }

            // is the specified script runner registered under a longer, qualified id?
            // An empty id would end every id, so it is not searched for.
            var expandedId = string.IsNullOrEmpty(extensionId) ? null : Extensions.FirstOrDefault(ext => ext.ExtensionId.EndsWithOrdinal(extensionId, true));
            // FirstOrDefault means that when several extension ids end with the requested id, the
            // first in Extensions order wins; for example "Python" can resolve to
            // "Scripts.Python".
            if (expandedId != null && ExceptionExtensions.TryExecute(() =>
            {
                runner = factory.GetById<IScriptRunner>(expandedId.ExtensionId);
            }))
            {
                return runner;
            }

            // else just get a fresh one
            runner = new StandardScriptRunner();
            // Tracking the fallback runner lets the listing methods include its type id while it
            // is alive, and lets Release recognise it later.
            standardRunners.Add(new WeakReference(runner));
            return runner;
        }

        /// <summary>
        /// Singletons are left alone, tracked fallback runners are only forgotten, and any other
        /// runner is handed back to the factory.
        /// </summary>
        public void Release(IScriptRunner scriptRunner)
        {
            // don't release singletons
            if (singletonRunners.ContainsKey(scriptRunner.ScriptTypeId))
                return;

            // first release standard ones
            foreach (var sr in standardRunners)
            {
                if (sr.Target == scriptRunner)
                {
                    // Returning right after Remove keeps the foreach from enumerating the list
                    // after it has changed.
                    standardRunners.Remove(sr);
                    return;
                }
            }
            // Reached only for runners that are neither singletons nor tracked fallbacks, that is,
            // runners the factory built.
            factory.Release(scriptRunner);
        }

        /// <summary>
        ///     Get a listing of ID's that have been registered with the extension point
        ///     as scripts that may be handed off to the CSA UI for possible execution.
        /// </summary>
        /// <returns>
        ///     A dictionary containing unique script file identifiers as the Keys.
        ///     The values are the script languages associated with each Key.
        /// </returns>
        internal IDictionary<String, String> ListRegisteredScriptTypeIds()
        {
            // Later sources overwrite earlier ones for the same id, so a singleton beats a
            // configuration, which beats a fallback runner.
            var ids = new StringKeyDictionary<String>();

            // first get the standard runners
            standardRunners.Select(t => t.Target as IScriptRunner)
                 .Where(r => r != null && !string.IsNullOrEmpty(r.ScriptTypeId))
                    .ForEach(r => ids[r.ScriptTypeId] = r.ScriptLanguage);


            // now get the configured runners
            scriptRunnerConfigs.ForEach(kv => ids[kv.Key] = kv.Value.ScriptLanguage);

            // now get the registered singletons
            singletonRunners.Values.ForEach(r => ids[r.ScriptTypeId] = r.ScriptLanguage);

            return ids;
        }

        internal IDictionary<String, FilterEntry> ListRegisteredScriptFilterEntries()
        {
            // The same overwrite order applies; a configuration's filter is built from its
            // language and extensions, and a null extension list counts as empty.
            var filterOptions = new StringKeyDictionary<FilterEntry>();
            // first get the standard runners
            standardRunners.Select(t => t.Target as IScriptRunner)
                 .Where(r => r != null && !string.IsNullOrEmpty(r.ScriptTypeId))
                    .ForEach(r => filterOptions[r.ScriptTypeId] = r.FileFilter);

            // now get the configured runners
            scriptRunnerConfigs.ForEach(kv => filterOptions[kv.Key] = FilterEntry.Create(kv.Value.ScriptLanguage, (kv.Value.FileExtensions ?? Enumerable.Empty<string>()).ToArray()));

            // now get the registered singletons
            singletonRunners.Values.ForEach(r => filterOptions[r.ScriptTypeId] = r.FileFilter);

            return filterOptions;
        }

        internal IDictionary<String, String> ListLanguageScriptTypeIdPairs()
        {
            // The ContainsKey check makes the first source win, so a fallback runner's id is kept
            // for its language over a singleton's, and a singleton's over a configuration's.
            var dictionary = new StringKeyDictionary<String>();

            standardRunners.Select(t => t.Target as IScriptRunner)
                 .Where(r => r != null && !string.IsNullOrEmpty(r.ScriptTypeId))
                 .ForEach(r => { if (!dictionary.ContainsKey(r.ScriptLanguage)) dictionary[r.ScriptLanguage] = r.ScriptTypeId; });

            // now get the registered ones, add any with unknown language
            singletonRunners.Values.ForEach(r =>
            {
                if (!dictionary.Keys.Contains(r.ScriptLanguage)) dictionary[r.ScriptLanguage] = r.ScriptTypeId;
            });

            scriptRunnerConfigs.ForEach(kv =>
            {
                if (!dictionary.Keys.Contains(kv.Value.ScriptLanguage)) dictionary[kv.Value.ScriptLanguage] = kv.Key;
            });

            return dictionary;
        }

        internal IDictionary<String, String> ListExtensionScriptTypeIdPairs()
        {
            // Here the first runner seen for each file extension keeps it; fallback runners are
            // not filtered for an empty ScriptTypeId, unlike in the other listings.
            var dictionary = new StringKeyDictionary<String>();

            standardRunners.Select(t => t.Target as IScriptRunner)
                 .Where(r => r != null)
                 .ForEach(r =>
                          {
                              foreach (var extension in r.FileFilter.FileExtensions)
                              {
                                  if (!dictionary.ContainsKey(extension)) dictionary[extension] = r.ScriptTypeId;
                              }
                          });

            // now get the registered ones, add any with unknown extension
            singletonRunners.Values.ForEach(r =>
                                            {
                                                foreach (var extension in r.FileFilter.FileExtensions)
                                                {
                                                    if (!dictionary.ContainsKey(extension)) dictionary[extension] = r.ScriptTypeId;
                                                }
                                            });

            scriptRunnerConfigs.ForEach(kv =>
                                        {
                                            foreach (var extension in kv.Value.FileExtensions ?? Enumerable.Empty<string>())
                                            {
                                                if (!dictionary.ContainsKey(extension)) dictionary[extension] = kv.Key;
                                            }
                                        });

            return dictionary;
        }

        #region Overrides of ExtensionPoint

        protected override void DoProcess(Extension extension)
        {
            try
            {
                // Without a configuration element the extension is only logged; nothing is
                // registered and no event is raised.
                if (extension.ExtensionConfiguration.Element == null)
                {
                    TraceLogger.WriteLine("WARNING: No configuration supplied for ScriptRunner with ID={0}.", extension.ExtensionId);
                    return;
                }
                var config = (ScriptRunnerExtensionConfiguration)extSerializer.Deserialize(extension.ExtensionConfiguration.Element.CreateReader());
                // A second extension whose id ends in the same segment targets the same key as an
                // earlier one.
                scriptRunnerConfigs.Add(extension.ExtensionId.Split('.').Last(), config);
                // The handler is copied to a local first, so the null check and the call see the
                // same delegate.
                EventHandler handler = ScriptTypeIdsChanged;
                handler?.Invoke(this, System.EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // A deserialization failure is logged and swallowed, so one bad extension does not
                // stop processing and raises no event.
                TraceLogger.WriteLine("Failed to deserialize config for Script Runner with id={0}.{1}{2}", extension.ExtensionId, Environment.NewLine, ex);
            }
        }

        protected override bool DoRemoveExtension(Extension extension)
        {
            // Removal uses the same last-segment key as DoProcess, and the event fires and true is
            // returned whether or not a configuration was stored.
            scriptRunnerConfigs.Remove(extension.ExtensionId.Split('.').Last());
            EventHandler handler = ScriptTypeIdsChanged;
            handler?.Invoke(this, System.EventArgs.Empty);
            return true;
        }

        #endregion
    }
}
