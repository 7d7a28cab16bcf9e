using System;
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using DortaTor.Peitho;
using DortaTor.EvalClient.Internals;

namespace DortaTor.EvalClient
{
    public class PlatformBuilder
    {
        private readonly IClientFactory<BasePlatform> factory;

        public PlatformBuilder(IClientFactory<BasePlatform> factory)
        {
            this.factory = factory;
        }
        /// <summary>
        /// With no IP address the id is required and no server check is made. Otherwise the
        /// connected server's id must match the id given, if any, and the versions must match.
        /// </summary>
        public BasePlatform CreatePlatform(string platformId, ExecutionContextBase executionContext)
        {
            if(null == executionContext) {
                throw new ArgumentNullException("executionContext");
            }

            BasePlatform platform;

            // The null transport (that of an IPAddress.None endpoint) stands for the case where
            // there is no address to connect to.
            if (executionContext.Transport is HermesNullTransport) {
                // If no valid IP address - an id is required
                if (string.IsNullOrEmpty(platformId)) {
                    throw new ArgumentException("platformId required when using None");
                }
                platform = factory.GetById(platformId, executionContext);
            } else {
                // IsIdentify client / server check ID and version. It throws if not IdentifyClient
                string connectedPlatformId = GetConnectedPlatformId(executionContext.Transport);

                // connectedPlatformId is standard, validate if consistent with the given i platformId
                if (!string.IsNullOrEmpty(platformId)) {
                    if (!connectedPlatformId.Equals(platformId)) {
                        throw new ServerCompatibilityException(ServerCompatibilityException.Errors.PlatformId, "The connected platform (" + connectedPlatformId + ") does not match the requested type (" + platformId + "). Check that the correct platform is connected");
                    }
                } else {
                    // platformId is not set, make it equal ConnectedPlatformId
                    platformId = connectedPlatformId;
                }

                // platformId is good. Now run version check
                platform = factory.GetById(platformId, executionContext);
                AssertVersionMatch(platform);
            }

            return platform;
        }

        /// <summary>
        /// All SFTP clients are disconnected, including those for other platforms.
        /// </summary>
        public void Release(BasePlatform platform)
        {
            SftpClientFactory.DisconnectAllClients();
            factory.Release(platform);
        }

        /// <summary>
        /// Versions are padded to three parts and compared part by part as text. For example "1.2"
        /// and "1.2.0" match, "1.02" and "1.2" do not, and any part after the third is ignored.
        /// </summary>
        private static void AssertVersionMatch(BasePlatform platform)
        {
            string serverVersionStr = platform.ServerVersion();
            string clientVersionStr = platform.ClientVersion();

            // In case the version don't have 3 dot separated numbers
            while ((serverVersionStr.Split('.')).Length < 3) {
                serverVersionStr = serverVersionStr + ".0";
            }
            while ((clientVersionStr.Split('.')).Length < 3) {
                clientVersionStr = clientVersionStr + ".0";
            }

            // Assuming version string in format nn.mm.xx
            string[] serverVersion3 = serverVersionStr.Split('.');
            string[] clientVersion3 = clientVersionStr.Split('.');

            // Compare nn (major), mm (minor), then xx (revision)
            for (int i = 0; i < 3; i++) {
                if (!serverVersion3[i].Equals(clientVersion3[i])) {
                    throw new
                        ServerCompatibilityException(ServerCompatibilityException.Errors.Version,
                        "Version mismatch - server is version (" + serverVersionStr + "), but client is version (" + clientVersionStr + ")");
                }
            }
        }

        private static string GetConnectedPlatformId(IHermesTransport transport)
        {
            // A separate context that throws on server errors and logs nothing, used only to ask
            // the server for its id.
            var helperContext = new RootExecutionContext(transport);
            helperContext.ErrorHandler = new ServerExceptionThrower();
            helperContext.ErrorRetriever = new ErrorRetriever();
            helperContext.Logger = new EmptyLogger();
            var helperPlatform = new HelperPlatform(helperContext);
            return helperPlatform.Identify();
        }
    }
}
