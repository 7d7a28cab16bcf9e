namespace DortaTor.Csa.IIOWCFServerHelper
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Service Utility Class.
    /// </summary>
    public class ServiceUtility
    {
        public ServiceUtility(Type implementationType, Type interfaceType, string baseAddress, string identifier)
        {
            ImplementationType = implementationType;
            InterfaceType = interfaceType;
            BaseAddress = baseAddress;
            Identifier = identifier;
        }

        public void GenerateHost()
        {
            // Must be called before Host is used; it replaces any earlier host without closing it.
            Host = new ServiceHost(ImplementationType, new Uri(BaseAddress));
            // 4194304 bytes is 4 MiB; raising message size alone past the buffer size would fail
            // for buffered transfer.
            var binding = new NetNamedPipeBinding()
            {
                MaxReceivedMessageSize = 4194304,
                MaxBufferSize = 4194304,
                MaxBufferPoolSize = 4194304,
            };

            Host.AddServiceEndpoint(InterfaceType, binding, Identifier);
        }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        public ServiceHost Host { get; set; }

        /// <summary>
        /// Gets or sets the type of the implementation.
        /// </summary>
        public Type ImplementationType { get; set; }

        /// <summary>
        /// Gets or sets the type of the interface.
        /// </summary>
        public Type InterfaceType { get; set; }

        /// <summary>
        /// Gets or sets the base address.
        /// </summary>
        public string BaseAddress { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Identifier { get; set; }
    }
}
