/*
 * Resolves the Index-th device of type TClient from a board's Devices and also exposes the result
 * to callers that expect a plain BaseDevice wrapper.
 */
using System.Collections.Generic;
using DortaTor.EvalClient;

namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
    public sealed class ChipClientResolver<TClient> : ClientResolverBase<BaseBoard, TClient>, IChipClientResolver
        where TClient : BaseDevice
    {

        IClientWrapper<BaseDevice> IChipClientResolver.ClientWrapper
        {
            get { return this.ClientWrapper; }
        }

        protected override IEnumerable<object> GetChildren(BaseBoard parent)
        {
            return parent.Devices;
        }
    }
}
