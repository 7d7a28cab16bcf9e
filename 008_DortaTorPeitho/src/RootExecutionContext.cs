/*
 * Top of a context chain: IsRoot is true, so TrackParentValues leaves its fields alone, and every
 * constructor forwards to the base. The copy constructor reads the other context's getters, so
 * values a child inherits from its parent are copied too.
 */
using System.Net;
using DortaTor.Hermes;

namespace DortaTor.Peitho
{
    public class RootExecutionContext : ExecutionContextBase
    {
        protected RootExecutionContext() : base() { }

        public RootExecutionContext(IPEndPoint ipEndPoint) : base(ipEndPoint) { }

        public RootExecutionContext(IHermesTransport transport) : base(transport) { }

        public RootExecutionContext(ExecutionContextBase copyFrom) : base(copyFrom) { }

        public override bool IsRoot => true;
    }
}
