using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Plugins.Enums;
using DortaTor.Csa.Plugins.Extensions.Serialization;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Plugins.Extensions
{
    /// <summary>
    /// Interface that specifies an abstract Extension
    /// </summary>
    /// <remarks>
    /// Used to define an abstact Extension for files that need to be loaded from a plugin. Plugins that need to do this should
    /// create their own extension that implements this abstract class. Creators of the plugin can then create specialised versions of 
    /// new extensions, and make sure they are never included in both the abstract and concrete extension.
    /// </remarks>
    public abstract class Extension : IPluginArtefact
    {
        private readonly string extensionId;
        private readonly ExtensionProperties properties;
        private readonly ExtensionConfiguration extensionConfiguration;
        /// <summary>
        /// The source plugin is held only through a weak reference, so an extension does not keep
        /// its plugin alive. SourcePlugin can return null once the plugin has been collected.
        /// </summary>
        private readonly WeakReference weakSourcePlugin = new WeakReference(null);
        private Type service;
        private Type implementation;
        private ExtensionPresence extensionPresence;
        private bool serviceResolutionFailed;
        private bool implementationResolutionFailed;
        private string exceptionMessage = string.Empty;

        /// <summary>
        /// Instance Constructor
        /// </summary>
        /// <param name="sourcePlugin">The Plugin where this extension resides.</param>
        /// <param name="extensionProperties">The <see cref="ExtensionProperties"/> for this extension.</param>
        protected Extension( IPlugin sourcePlugin, ExtensionProperties extensionProperties )
        {
            sourcePlugin.AssertNotNull(nameof(sourcePlugin));
            extensionProperties.AssertNotNull(nameof(extensionProperties));

            LoadedFromPath = sourcePlugin.ExtensionsPath;

            extensionId = extensionProperties.Id;

            properties = extensionProperties;
            // A missing service or implementation name marks the extension as LoadFailed straight
            // away. The ExtensionPresence getter would set the same value anyway, because type
            // resolution then fails.
            if (string.IsNullOrWhiteSpace(extensionProperties.Service) || string.IsNullOrWhiteSpace(extensionProperties.Implementation))
            {
                extensionPresence = ExtensionPresence.LoadFailed;
            }
            extensionConfiguration = extensionProperties.Configuration == null ? null : new ExtensionConfiguration(extensionProperties.Configuration.Any);

            SourcePlugin = sourcePlugin;
        }

        /// <summary>
        /// Gets the Plugin that holds this extension.
        /// </summary>
        public IPlugin SourcePlugin
        {
            get { return weakSourcePlugin.Target as IPlugin; }
            private set { weakSourcePlugin.Target = value; }
        }

        /// <summary>
        /// Gets the path this plug-in was loaded from.
        /// </summary>
        public string LoadedFromPath { get; private set; }

        /// <summary>
        /// Gets the System.Types of the service the extension is part of. This is the added extension point.
        /// </summary>
        /// <remarks>
        /// This type represents the service that is being added to the main product.
        /// </remarks>
        /// <value>
        /// The type of the service.
        /// </value>
        public Type Service
        {
            get
            {
                // Resolution runs at most once. A failure is remembered so the validation message
                // is not repeated on each access.
                if (service == null && !serviceResolutionFailed)
                {
                    // Type.GetType is called with throwOnError false, so an unknown name gives
                    // null instead of an exception. It only finds types in loaded assemblies, or
                    // names that include the assembly.
                    service = string.IsNullOrWhiteSpace(properties.Service) ? null : Type.GetType(properties.Service, false);
                    if (service == null)
                    {
                        serviceResolutionFailed = true;
                        LoadPluginValidationProvider.AddMessage(extensionId, ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, "Invalid service " + properties.Service + " specified");
                    }
                }

                return service;
            }
        }

        /// <summary>
        /// Returns the full name of the implementation of the extension.
        /// </summary>
        /// <value>
        /// The full name of the implementation type.
        /// </value>
        public string ImplementationTypeFullName
        {
            get { return properties.Implementation; }
        }

        /// <summary>
        /// Gets the System.Type of the implementation of the Extension.
        /// </summary>
        /// <remarks>
        /// This type represents specific implementation that is added to the corresponding serive type on the
        /// main product. All new extensions must inherit a new interface from IExtension, which them must be
        /// in the service type. They must also add their new logic to the implementation (which must implement
        /// the IExtension interface).
        /// </remarks>
        /// <value>
        /// The type of the implementation.
        /// </value>
        public Type Implementation
        {
            get
            {
                // Resolves once and records failure the same way the Service getter does.
                if (implementation == null && !implementationResolutionFailed)
                {
                    implementation = string.IsNullOrWhiteSpace(properties.Implementation) ? null : Type.GetType(properties.Implementation, false);
                    if (implementation == null)
                    {
                        implementationResolutionFailed = true;
                        LoadPluginValidationProvider.AddMessage(extensionId, ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, "Invalid implementation " + properties.Implementation + " specified");
                    }
                }

                return implementation;
            }
        }

        /// <summary>
        /// Gets the Extension ID for this Extension.
        /// </summary>
        public string ExtensionId { get { return extensionId; } }

        /// <summary>
        /// Gets the XElement for this Extension.  This will be null if their is no defined XML Element.
        /// </summary>
        public ExtensionConfiguration ExtensionConfiguration { get { return extensionConfiguration; } }

        /// <summary>
        /// Gets or sets the extension presence.
        /// </summary>
        /// <value>
        /// The extension presence of the artefact.
        /// </value>
        /// <seealso cref="ExtensionPresence"/>
        public ExtensionPresence ExtensionPresence
        {
            get
            {
                // This getter resolves both types, which can write validation messages. Once
                // either type is missing it replaces any value set earlier with LoadFailed.
                if (Service == null || Implementation == null)
                {
                    extensionPresence = ExtensionPresence.LoadFailed;
                }
                return extensionPresence;
            }
            set { extensionPresence = value; }
        }

        /// <summary>
        /// Gets the exception message in case the extension fails to load.
        /// </summary>
        /// <value>
        /// The exception message.
        /// </value>
        public string ExceptionMessage { get { return exceptionMessage; } }

        /// <summary>
        /// Determines whether this instance is service the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns><c>true</c> if the specified type is service; otherwise, <c>false</c>.</returns>
        public bool IsService(Type type)
        {
            // This is a substring match on the configured name, so an assembly-qualified name such
            // as "Ns.T, Asm" matches a type whose FullName is "Ns.T".
            return properties.Service.Contains(type.FullName);
        }

        /// <summary>
        /// Determines whether [is implemention] [the specified type].
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns><c>true</c> if [is implemention] [the specified type]; otherwise, <c>false</c>.</returns>
        public bool IsImplemention(Type type)
        {
            // Same substring match, applied to the implementation name.
            return properties.Implementation.Contains(type.FullName);
        }

        /// <summary>
        /// Gets the plug-in files of the specified type.
        /// </summary>
        /// <param name="fileType">The type of files to get. Defaults to Unknown, which will select all files.</param>
        /// <returns>
        /// The files for the artefact.
        /// </returns>
        public IEnumerable<string> GetPluginFiles(PluginFileType fileType)
        {
            return Enumerable.Empty<string>();
        }
    }
}
