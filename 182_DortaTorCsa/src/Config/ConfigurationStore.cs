using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Allows a consistent object model to be specified for reading and writing configuration options.
    /// </summary>
    public class ConfigurationStore
    {
        private List<Configuration> configTargets = new List<Configuration>();

        /// <summary>
        /// Gets the configuration target names.
        /// </summary>
        /// <value>The configuration target names.</value>
        public IEnumerable<string> ConfigTargetNames
        {
            get
            {
                // Targets is a comma-separated list, so "A, B" yields the names "A" and "B".
                return configTargets.SelectMany(tgt => tgt.Targets.Split(',').Select(name => name.Trim()));
            }
        }

        /// <summary>
        /// Gets the configurations.
        /// </summary>
        /// <value>The configurations.</value>
        public IEnumerable<Configuration> Configurations
        {
            get
            {
                return configTargets.AsReadOnly();
            }
        }

        /// <summary>
        /// Adds the settings for a particular target.
        /// </summary>
        /// <typeparam name="T">Type in which this settings are intended to be applied</typeparam>
        /// <param name="settings">The settings.</param>
        public void AddSettings<T>(IDictionary<string, object> settings) where T : IConfigurable
        {
            // Each key-value pair becomes one ConfigurationItem before being stored.
            this.AddSettings<T>(settings.Select(s => new ConfigurationItem(s.Key, s.Value)).ToArray());
        }

        /// <summary>
        /// Adds the settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settings">The settings.</param>
        public void AddSettings<T>(params ConfigurationItem[] settings) where T : IConfigurable
        {
            AddSettings(typeof(T).ConfigurationName(), settings);
        }

        /// <summary>
        /// Adds the settings.
        /// </summary>
        /// <param name="tgtStr">The Target String.</param>
        /// <param name="settings">The settings.</param>
        public void AddSettings(string tgtStr, params ConfigurationItem[] settings) 
        {
            Configuration target = null;
            // The match compares the whole Targets string ignoring case, so "a,b" and "b,a" are
            // different targets.
            target = configTargets.FirstOrDefault(c => c.Targets.EqualsOrdinal(tgtStr, true));
            if (target == null)
            {
                target = new Configuration();
                target.Targets = tgtStr;
                // The Settings setter throws on duplicate names in settings, while merges below
                // keep the last one.
                target.Settings = settings;
                configTargets.Add(target);
            }
            else
            {
                foreach (var item in settings)
                {
                    // Merges into an existing target always replace items with the same name.
                    target.AddItem(item, true);
                }
            }
        }
    }
}
