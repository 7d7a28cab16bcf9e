/*
 * Base class for transactions that act on an object-node context. Names get an "@" prefix, which
 * FriendlyName strips before converting camel case to title case. Subclasses supply the context
 * and decide which targets are valid.
 */
using DortaTor.Csa.Config;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Transactions
{
    public abstract class ContextTransaction : Transaction, IContextAware
    {
        protected ContextTransaction() { }

        protected ContextTransaction(bool isThreadSafe) : base(isThreadSafe) { }

        [ConfigIgnore]
        public abstract IObjectNode Context { get; set;}

        public override string Name { get { return "@" + base.Name; } }

        public virtual string FriendlyName { get { return Name.TrimStart('@').CamelToTitleCase(); } }

        public abstract bool ValidateContext(IObjectNode target);
    }
}
