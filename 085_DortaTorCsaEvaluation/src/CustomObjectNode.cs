using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// A container class for CSA custom object views
    /// </summary>
    public class CustomObjectNode : ObjectNode<IObjectNode, IObjectNode>, IComponentInfoProvider
    {
        /// <summary>
        /// Creates a new instance of the <see cref="CustomObjectNode"/> class.  The
        /// navigation button will not be displayed by default and will instead be
        /// subsumed under the ContentView of the Gui properties tool.
        /// </summary>
        /// <param name="nodeName">name of the node. The uniqueness of the name is left to the discretion of the user.</param>
        /// <param name="componentId">unique id of the node</param>
        /// <param name="description">a descriptprion of what the custom object node does this view</param>
        public CustomObjectNode(string nodeName, string componentId, string description)
            : this(nodeName, componentId, description, -1)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CustomObjectNode"/> class.  The
        /// navigation button will not be displayed by default and will instead be
        /// subsumed under the ContentView of the Gui properties tool.
        /// </summary>
        /// <param name="nodeName">name of the node. The uniqueness of the name is left to the discretion of the user.</param>
        /// <param name="componentId">unique id of the node</param>
        /// <param name="description">a descriptprion of what the custom object node does this view</param>
        /// <param name="nodeWeight">weight of the node. Higher weight nodes are displayed lower in the object hierarchy.</param>
        public CustomObjectNode(string nodeName, string componentId, string description, int nodeWeight)
            : this(nodeName, componentId, description, nodeWeight, false)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CustomObjectNode"/> class.  The
        /// navigation button of the CustomObjectNode may be displayed as needed.
        /// </summary>
        /// <param name="nodeName">name of the node. The uniqueness of the name is left to the discretion of the user.</param>
        /// <param name="componentId">unique id of the node</param>
        /// <param name="description">a descriptprion of what the custom object node does this view</param>
        /// <param name="nodeWeight">weight of the node. Higher weight nodes are displayed lower in the object hierarchy.</param>
        /// <param name="showDefaultNavigationButton">whether or not the navigation button will be visible</param>
        public CustomObjectNode(string nodeName, string componentId, string description, int nodeWeight, bool showDefaultNavigationButton)
        {
            // Both checks run before any state is set, so an empty name or id fails before the
            // node is configured.
            nodeName.AssertNotNullOrEmpty(nameof(nodeName), $"Custom object nodes must be supplied a unique name!");
            componentId.AssertNotNullOrEmpty(nameof(componentId), $"Custom object nodes must be supplied a unique componentId!");

            // The navigation control holds the name and weight, and the node's own name is read
            // back from it, so both always agree.
            ModifiableNavigationControl.GenericViewName = nodeName;
            // The shorter constructors pass -1, and higher weights sort lower in the hierarchy.
            ModifiableNavigationControl.ViewWeight = nodeWeight;
            SetName(ModifiableNavigationControl.GenericViewName);

            // Info reuses the same id and name, so components compared by Info see the values
            // checked above.
            Info = new CustomObjectInfo(componentId, nodeName, description);
            ShowDefaultNavigationButton = showDefaultNavigationButton;
        }

        /// <summary>
        /// Set once in the constructor and never replaced.
        /// </summary>
        public IComponentInfo Info { get; }
    }
}
