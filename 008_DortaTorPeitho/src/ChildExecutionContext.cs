/*
 * Context whose getters return its own value when set and otherwise ask ParentContext, so a chain
 * of children resolves each setting from the nearest context that has one. Both constructors run
 * the base's empty constructor, so every field starts null and everything is inherited until set.
 */
using System.Net;
using DortaTor.Hermes;

namespace DortaTor.Peitho
{
    public class ChildExecutionContext : ExecutionContextBase
    {
        public ChildExecutionContext()
        {

        }

        public ChildExecutionContext(ExecutionContextBase parentContext)
        {
            parentContext.AssertNotNull(nameof(parentContext) + " in " + nameof(ChildExecutionContext) + " constructor");
            this.ParentContext = parentContext;
        }

        public ExecutionContextBase ParentContext { get; }

        public override bool IsRoot => false;

        public override IPEndPoint IPEndPoint => base.IPEndPoint ?? ParentContext.IPEndPoint;

        public override int? Timeout_ms => base.Timeout_ms ?? ParentContext.Timeout_ms;

        public override IErrorHandler ErrorHandler => base.ErrorHandler ?? ParentContext.ErrorHandler;

        public override IErrorRetriever ErrorRetriever => base.ErrorRetriever ?? ParentContext.ErrorRetriever;

        public override ILogger Logger => base.Logger ?? ParentContext.Logger;

        public override IHermesTransport Transport => base.Transport ?? ParentContext.Transport;

        public override HermesBufferManager BufferManager => base.BufferManager ?? ParentContext.BufferManager;
    }
}
