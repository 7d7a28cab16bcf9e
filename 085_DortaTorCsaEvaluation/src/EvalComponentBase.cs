using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Enums;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Base of the components of an evaluation subsystem (boards, controller boards): holds the
    /// component info, the connectors and the source plug-in, and tells the component when a
    /// connection of the subsystem joins one of its connectors.
    /// </summary>
    public abstract class EvalComponentBase : ObjectNode<EvalSubsystem, IObjectNode>, IEvalComponent, IPluginArtefact
    {
        /// <summary>
        /// The plug-in is held weakly, so SourcePlugin returns null once the plug-in has been
        /// released.
        /// </summary>
        private readonly WeakReference weakSourcePlugin = new WeakReference(null);

        private IEvalConnector[] connectors = new IEvalConnector[0];

        private EvalSubsystem subsystem;

        protected EvalComponentBase(IComponentInfo info)
        {
            this.Info = info;
        }

        /// <summary>
        /// Raised by NotifyHardwareItemAdded once the hardware of a subsystem holding this
        /// component has been added.
        /// </summary>
        public event EventHandler<EventArgs<EvalSubsystem>> HardwareItemAdded;

        /// <inheritdoc />
        public IComponentInfo Info { get; private set; }

        /// <inheritdoc />
        public IEnumerable<IEvalConnector> Connectors => this.connectors;

        /// <inheritdoc />
        public IPlugin SourcePlugin
        {
            get { return this.weakSourcePlugin.Target as IPlugin; }
            internal set { this.weakSourcePlugin.Target = value; }
        }

        /// <summary>
        /// The folder of the component's plug-in, ending with a backslash.
        /// </summary>
        protected string PluginDirectory
        {
            get
            {
                var pluginDir = this.GetPluginDir(this.Info.ComponentId);
                return pluginDir.EndsWith("\\", StringComparison.InvariantCulture) ? pluginDir : pluginDir + "\\";
            }
        }

        /// <summary>
        /// Custom views are the XAML files that the source plug-in ships; a component without a
        /// plug-in has none.
        /// </summary>
        public IEnumerable<string> GetPluginFiles(PluginFileType fileType)
        {
            var plugin = this.SourcePlugin;
            if (plugin == null || fileType != PluginFileType.CustomView || !Directory.Exists(plugin.PluginPath))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.GetFiles(plugin.PluginPath, "*.xaml", SearchOption.AllDirectories);
        }

        public void NotifyHardwareItemAdded(EventArgs<EvalSubsystem> e)
        {
            e.Raise(this, ref this.HardwareItemAdded);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets the component info; the component takes its name from it.
        /// </summary>
        protected void SetInfo(IComponentInfo info)
        {
            this.Info = info;
            this.SetName(info.Name);
        }

        protected void SetConnectors(IEnumerable<IEvalConnector> connectors)
        {
            this.connectors = connectors.ToArray();
        }

        /// <summary>
        /// Initializes the parameters of the component.
        /// </summary>
        protected abstract void InitializeParameters();

        /// <summary>
        /// Creates the wizards of the component.
        /// </summary>
        protected abstract void GenerateWizards();

        /// <summary>
        /// Called when a connection of the subsystem that joins one of this component's
        /// connectors is added or removed.
        /// </summary>
        /// <param name="local">This component's connector.</param>
        /// <param name="connected">The connector at the other end of the connection.</param>
        protected virtual void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
        {
        }

        /// <summary>
        /// Follows the connections of the subsystem that holds this component.
        /// </summary>
        protected override void OnParentChanged(ValueChangedEventArgs<IObjectNode> e)
        {
            if (this.subsystem != null)
            {
                this.subsystem.ConnectionChanged -= this.SubsystemOnConnectionChanged;
            }

            this.subsystem = e.NewValue as EvalSubsystem;
            if (this.subsystem != null)
            {
                this.subsystem.ConnectionChanged += this.SubsystemOnConnectionChanged;
            }

            base.OnParentChanged(e);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.subsystem != null)
            {
                this.subsystem.ConnectionChanged -= this.SubsystemOnConnectionChanged;
                this.subsystem = null;
            }
        }

        private void SubsystemOnConnectionChanged(object sender, EvalConnectionEventArgs e)
        {
            var connection = e.Connection;
            if (this.connectors.Contains(connection.Target))
            {
                this.OnConnectionChanged(connection.Target, connection.Source);
            }

            if (this.connectors.Contains(connection.Source))
            {
                this.OnConnectionChanged(connection.Source, connection.Target);
            }
        }
    }
}
