/*
 * Resolves the Index-th board of type TClient from a platform's Boards and also exposes the result
 * to callers that expect a plain BaseBoard wrapper.
 */
using System.Collections.Generic;
using DortaTor.EvalClient;

namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
    public sealed class BoardClientResolver<TClient> : ClientResolverBase<BasePlatform, TClient>, IBoardClientResolver
        where TClient : BaseBoard
    {
        IClientWrapper<BaseBoard> IBoardClientResolver.ClientWrapper
        {
            get { return this.ClientWrapper; }
        }
        protected override IEnumerable<object> GetChildren(BasePlatform parent)
        {
            return parent.Boards;
        }
    }
}
