using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Extensions
{
    /// <summary>
    /// Defines the CSA component ui extension point.
    /// 
    /// </summary>
    /// <seealso cref="ExtensionPoint" />
    /// <seealso cref="IContentViewFactory" />
    public sealed class ComponentViewExtensionPoint : ExtensionPoint, IContentViewFactory
    {
        /// <summary>
        /// The factory is used to return a view instance corresponding to a requested view.
        /// The view has already been registered.
        /// </summary>
        private IGenericFactory factory;

        /// <summary>
        /// The view dictionary object used to cache the views.
        /// </summary>
        private StringKeyDictionary<Extension> viewDictionary = new StringKeyDictionary<Extension>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentViewExtensionPoint" /> class.
        /// </summary>
        /// <param name="factory">The view factory that will construct all of the views.</param>
        public ComponentViewExtensionPoint(IGenericFactory factory)
            : base(typeof(IObjectNodeView))
        {
            this.factory = factory;
        }

        /// <summary>
        /// Indicates whether this view source supports the view of the specified node.
        /// </summary>
        /// <param name="objectNode">The node to check.</param>
        /// <returns>Whether the object is supported.</returns>
        public bool Supports(IObjectNode objectNode)
        {
            // Only a component with a registered view is supported, so the factories after this
            // one get the other nodes.
            return HasView(objectNode);
        }

        /// <summary>
        /// Indicates whether this object has a view.
        /// </summary>
        /// <param name="objectNode">The node to check.</param>
        /// <returns>Whether the view source has the requested view.</returns>
        public bool HasView(IObjectNode objectNode)
        {
            bool hasView = false;

            if (objectNode is IComponentInfoProvider provider)
            {
                // Ids are stored qualified with the plugin id, so an id with no dot is prefixed
                // the same way as at registration.
                string id = provider.Info.ComponentId;

                // If no plugin is found the bare id is kept, which matches only a registration
                // made without a source plugin.
                if (!id.Contains(".", true) && objectNode.TryGetPlugin(out IPlugin p, provider.Info.ComponentId))
                {
                    // A component id of Gauge from a plugin with id Acme.Ui becomes Acme.Ui.Gauge.
                    id = p.PluginId + "." + id;
                }

                // This must build the id exactly as GetView does, or HasView and GetView disagree.
                hasView = viewDictionary.ContainsKey(id);
            }

            return hasView;
        }

        /// <summary>
        /// Gets the view for the specified object.
        /// </summary>
        /// <param name="objectNode">The node to get the view from.</param>
        /// <returns>An instance of the requested view.</returns>
        public object GetView(IObjectNode objectNode)
        {
            IObjectNodeView view = null;

            if (objectNode is IComponentInfoProvider provider)
            {
                string id = provider.Info.ComponentId;

                if (!id.Contains(".", true) && objectNode.TryGetPlugin(out IPlugin p, provider.Info.ComponentId))
                {
                    id = p.PluginId + "." + id;
                }

                if (viewDictionary.TryGetValue(id, out Extension extension))
                {
                    // Request an instance of the view.
                    view = factory.GetById<IObjectNodeView>(extension.ExtensionId);
                    // The view is bound to the node before the configuration is applied, so the
                    // processor can use the node.
                    view.ObjectNode = objectNode;

                    if (view is IExtensionConfigurationProcessor processor)
                    {
                        processor.ProcessExtensionConfiguration(extension.ExtensionConfiguration);
                    }
                }
                else
                {
                    // A missing view is logged as a validation error and null is returned rather
                    // than thrown.
                    LoadPluginValidationProvider.AddMessage(provider.Info.ComponentId, ValidationMessageType.Error, ValidationMessageCode.PlatformExtensions, "IContentViewFactory cannot find view for " + provider.Info.ComponentId);
                }
            }

            return view;
        }

        /// <summary>
        /// Performs any additional clean up and releases the view back to the factory.
        /// </summary>
        /// <param name="view">The view that is being released.</param>
        public void ReleaseView(object view)
        {
            IObjectNodeView target = view as IObjectNodeView;

            if (target != null)
            {
                // Views from this point are released to the same factory that made them; other
                // objects are ignored.
                factory.Release(target);
            }
        }

        /// <summary>
        /// Implemented by the deriving class to do specific work in the extension point.
        /// </summary>
        /// <param name="extension">The extension currently being processed.</param>
        protected override void DoProcess(Extension extension)
        {
            extension.AssertNotNull(nameof(extension));
            extension.ExtensionConfiguration.AssertNotNull(nameof(extension.ExtensionConfiguration));
            extension.ExtensionConfiguration.Element.AssertNotNull(nameof(extension.ExtensionConfiguration.Element));

            try
            {
                XAttribute componentIdElement = extension.ExtensionConfiguration.Element.Attribute("ComponentId");
                // A missing ComponentId attribute throws here and is caught below as a
                // registration error.
                componentIdElement.AssertNotNull("ComponentId", "ExtensionConfiguration.Element is missing the ComponentId attribute.");
                string id = componentIdElement.Value;
                if (!id.Contains(".", true))
                {
                    string p = extension.SourcePlugin?.PluginId;
                    if (!string.IsNullOrWhiteSpace(p))
                    {
                        id = p + "." + id;
                    }
                }

                // Adding an id that is already present throws, so a second registration for the
                // same component is logged and dropped, and the first one stays.
                this.viewDictionary.Add(id, extension);
            }
            catch (Exception e)
            {
                // Failures are logged rather than rethrown, so one bad extension does not stop the
                // others loading.
                LoadPluginValidationProvider.AddMessage(extension.ExtensionId, ValidationMessageType.Error, ValidationMessageCode.PluginDiscoveryProcess, $"Component View Registration Error: Error loading extension {extension.ExtensionId}:\n{e}");
            }
        }

        /// <summary>
        /// Implemented by deriving class to do specific work in the remove view.
        /// </summary>
        /// <param name="extension">The extension to remove.</param>
        /// <returns>
        ///   <c>true</c> if the extension is removed; otherwise, <c>false</c>.
        /// </returns>
        protected override bool DoRemoveExtension(Extension extension)
        {
            // The matches are copied to a list first because removing while enumerating the
            // dictionary would throw. Every id registered by this extension is removed, and this
            // always reports success.
            viewDictionary.Where(x => x.Value.ExtensionId.EqualsIgnoreCase(extension.ExtensionId)).ToList().ForEach(x => viewDictionary.Remove(x.Key));
            return true;
        }
    }
}
