using DortaTor.Csa.Objects;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa
{
    /// <summary>
    /// Represents a base class for concrete view models of <see cref="IObjectNode"/> classes.
    /// </summary>
    /// <typeparam name="TObjectNode">The type of <see cref="IObjectNode"/> that this view model shadows.</typeparam>
    public abstract class ObjectNodeViewModelBase<TObjectNode> : ViewModelBase where TObjectNode : IObjectNode
    {
        private TObjectNode objectNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNodeViewModelBase{TObjectNode}"/> class
        /// with an <see cref="IObjectNode"/> set to <paramref name="objectNode"/>.
        /// </summary>
        /// <param name="objectNode">The <see cref="IObjectNode"/> that this view model shadows.</param>
        protected ObjectNodeViewModelBase(TObjectNode objectNode)
        {
            // Goes through the property setter so ValidationPath follows the node from
            // construction on. The base constructor has already left the path empty by then.
            ObjectNode = objectNode;
        }

        /// <summary>
        /// Gets or sets the <see cref="IObjectNode"/> that is shadowed by this view model.
        /// </summary>
        public TObjectNode ObjectNode
        {
            get
            {
                return objectNode;
            }

            set
            {
                objectNode = value;
                // A null node gives an empty path. The path is updated before ObjectNode change is
                // raised, so listeners see the new path. The notification is raised even when the
                // same node is set again.
                ValidationPath = objectNode == null ? string.Empty : objectNode.GetPath();
                OnPropertyChanged(nameof(ObjectNode));
            }
        }
    }
}
