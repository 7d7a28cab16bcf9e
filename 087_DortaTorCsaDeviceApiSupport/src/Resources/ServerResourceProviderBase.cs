using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Hermes;
using DortaTor.Rosetta.Core;

namespace DortaTor.Csa.DeviceApiSupport.Resources
{
    public abstract class ServerResourceProviderBase
    {
        protected ServerResourceProviderBase(string transportName, ControllerAttachmentCategory attachmentCategory, string platformId)
        {
            // Empty or null names and platform ids are rejected, so IsMatch and the platform
            // lookup never see null ids.
            transportName.AssertNotNullOrEmpty("transportName");
            platformId.AssertNotNullOrEmpty("platformId");
            TransportName = transportName;
            AttachmentCategory = attachmentCategory;
            PlatformId = platformId;
        }
        /// <summary>
        /// Gets the name of the transport.
        /// </summary>
        /// <value>The name of the transport.</value>
        public string TransportName { get; }
        /// <summary>
        /// Gets the attachment category.
        /// </summary>
        /// <value>The attachment category.</value>
        public ControllerAttachmentCategory AttachmentCategory { get; }
        //Identifier for choosing platform type
        public string PlatformId { get; }
        public abstract string HardwareAddress { get; }
        /// <summary>
        /// Creates the transport.
        /// </summary>
        /// <returns>A <see cref="IHermesTransport" /> instance.</returns>
        public abstract IHermesTransport CreateTransport();
        /// <summary>
        /// Creates an instance of <see cref="IClientConnectionCodeProvider" />.
        /// </summary>
        /// <param name="fileExtension">The file extension.</param>
        /// <param name="platformProperties">The platform properties.</param>
        /// <returns>A <see cref="IClientConnectionCodeProvider" /> instance.</returns>
        public IClientConnectionCodeProvider CreateClientConnectionCodeProvider(string fileExtension, PlatformProperties platformProperties)
        {
            // Arguments are checked once here, so overrides can assume a non-empty extension and
            // non-null properties.
            fileExtension.AssertNotNullOrEmpty("fileExtension");
            platformProperties.AssertNotNull("platformProperties");
            return this.DoCreateClientConnectionCodeProvider(fileExtension, platformProperties);
        }
        /// <summary>
        /// Providers match on address (case ignored) and platform id (exact ordinal). For example
        /// "host:80" matches "HOST:80" only when the platform ids are identical. A null other gives
        /// false.
        /// </summary>
        public virtual bool IsMatch(ServerResourceProviderBase other)
        {
            return other != null && other.HardwareAddress.EqualsIgnoreCase(this.HardwareAddress) && other.PlatformId.EqualsOrdinal(this.PlatformId);
        }
        protected abstract IClientConnectionCodeProvider DoCreateClientConnectionCodeProvider(string fileExtension, PlatformProperties platformProperties);
    }
}
