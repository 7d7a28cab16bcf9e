using System;
using System.IO;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.EvalClient;

namespace DortaTor.Csa.DeviceApiSupport.ServerManagers
{
    ///<summary>
    /// Server manager for a platform that is reached over a TCP connection
    ///</summary>
    public sealed class TcpServerManager : ServerManagerBase
    {
        /// <summary>
        /// The library-level manager that does the actual start and stop work on the remote host.
        /// </summary>
        private readonly ServerManager wrappedServerManager;
        private readonly string contentPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpServerManager" /> class.
        /// </summary>
        /// <param name="serverResourceProvider">The server resource provider.</param>
        /// <param name="platformProperties">The platform properties.</param>
        /// <exception cref="ArgumentException">serverResourceProvider</exception>
        /// <exception cref="InvalidOperationException">The plug-in that provided the platform properties can't be found.</exception>
        public TcpServerManager(ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties) 
            : base(serverResourceProvider, platformProperties)
        {
            // The new property hides the base one, so TCP members such as ServerUri and the
            // credentials can be read without casting. Any other provider type is rejected here,
            // before the wrapped manager is built.
            this.ServerResourceProvider = serverResourceProvider as TcpResourceProvider;
            if (this.ServerResourceProvider == null)
            {
                throw new ArgumentException("This server manager requires a TCP resource provider.", "serverResourceProvider");
            }

            // The remote host, credentials, destination path and server name all come from the
            // provider and properties passed in.
            this.wrappedServerManager = ServerManager.CreateServerManager(this.ServerResourceProvider.ServerUri.Host,
                                                                          this.ServerResourceProvider.Username, 
                                                                          this.ServerResourceProvider.Password,
                                                                          this.PlatformProperties.Server.DestinationPath, 
                                                                          this.PlatformProperties.Server.Name);
            // The plug-in must be known because its extensions folder is used as the content path.
            var plugin = this.PlatformProperties.ParentExtension.SourcePlugin;
            if (plugin == null)
            {
                throw new InvalidOperationException("The plug-in that provided the platform properties can't be found.");
            }
            // Holds the folder that contains the plug-in's extensions file.
            this.contentPath = Path.GetDirectoryName(plugin.ExtensionsPath);
         }
         /// <summary>
         ///     Gets the <see cref="TcpResourceProvider" />.
         /// </summary>
         /// <value>The resource provider.</value>
         public new TcpResourceProvider ServerResourceProvider { get; }
        /// <summary>
        /// Starts the server.
        /// </summary>
        /// <returns><c>true</c> if successful, otherwise <c>false</c></returns>
        public override bool StartServer()
        {
            // Starts the server only when it is not already running, so calling this on every
            // refresh is harmless. It always returns true; failures come out as exceptions.
            if (!this.wrappedServerManager.IsRunning)
            {
                this.wrappedServerManager.Start(".");
            }
            return true;
        }
        public override void UpdateServer()
        {
            // A running server is stopped first, so every update ends with a freshly started
            // server.
            if (this.wrappedServerManager.IsRunning)
            {
                this.wrappedServerManager.Stop(".");
            }
            this.wrappedServerManager.Start(".");
        }
    }
}
