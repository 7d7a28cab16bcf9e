using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Class interface for managing the configuration of objects.
    /// There are three stages in configuration: Pre, Config, and Post.
    /// In the Pre configuration stage, objects are updated (secondHarmonic set to 0 when harmonic is selected) from pre-configuration settings.
    /// In the normal Config stage, objects are updated from configuration settings.
    /// In the Post configuration stage, objects are updated from post-configuration settings.
    /// </summary>
    public interface IConfigurable
    {
        /// <summary>
        /// Gets the validation object for validating configuration value settings.
        /// </summary>
        ValidationMessageProvider Validation { get; }

        /// <summary>
        /// Gets the potential names that could exist in the configuration item file for this configurable object.
        /// </summary>
        IEnumerable<string> ConfigSourceNames { get; }

        /// <summary>
        /// Configures the object with the given configuration/post configuration/pre configuration items.
        /// </summary>
        /// <param name="config">The configuration/post configuration/pre configuration to be applied.</param>
        void Configure(Configuration config);

        /// <summary>
        /// Configures a given item by name.  This will also configure any other item that
        /// has the same name.
        /// </summary>
        /// <param name="name">The item to configure.</param>
        /// <param name="value">The value to set to.</param>
        void Configure(string name, object value);

        /// <summary>
        /// Attempts to configure an item.
        /// </summary>
        /// <param name="name">The name of the item to configure.</param>
        /// <param name="value">The value to configure the item to.</param>
        /// <returns>True if configure succeeds (if name valid and value reference matches type), otherwise false.</returns>
        bool TryConfigure(string name, object value);

        /// <summary>
        /// Attempts to get a property from the configurble object based on the given name.
        /// </summary>
        /// <param name="name">The name of the property to get.</param>
        /// <param name="info">The reference to populate with the property information.</param>
        /// <returns>True if property info is retrieved (name lookup success), otherwise false.</returns>
        bool TryGetProperty(string name, out PropertyInfo info);

        /// <summary>
        /// Validates the configuration item value.
        /// </summary>
        /// <param name="item">The configuration item whose value is to be validated.</param>
        /// <returns>The results of the validation.</returns>
        ValidationResult ValidateItemValue(ConfigurationItem item);

        /// <summary>
        /// Gets the configuration value of the specified configuration item.
        /// </summary>
        /// <param name="name">The name of the configuration item whose value is to be returned.</param>
        /// <returns>The configuration value.</returns>
        object GetConfigurationValue(string name);
    }
}
