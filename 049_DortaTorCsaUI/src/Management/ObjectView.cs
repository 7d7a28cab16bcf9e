namespace DortaTor.Csa.UI.Management
{
    using System;

    using DortaTor.Csa.Objects;

    /// <summary>
    /// Encapsulates tabbed view for a session.
    /// </summary>
    public class ObjectView
    {
        /// <summary>
        /// The node.
        /// </summary>
        private readonly IObjectNode objectNode;

        /// <summary>
        /// The work view.
        /// </summary>
        private IWorkView workView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectView"/> class.
        /// </summary>
        /// <param name="objectNode">
        /// The node.
        /// </param>
        public ObjectView(IObjectNode objectNode)
        {
            // Rejecting null means ObjectNode is never null for the object's lifetime.
            if (objectNode == null)
            {
                throw new ArgumentNullException(nameof(objectNode), "The objectNode cannot be null");
            }

            this.objectNode = objectNode;
        }

        /// <summary>
        /// Gets the object node.
        /// </summary>
        public IObjectNode ObjectNode => this.objectNode;

        /// <summary>
        /// Gets the work view.
        /// </summary>
        public IWorkView WorkView
        {
            get { return this.workView; }
            // WorkView stays null until assembly code assigns it; outside code can only read it.
            internal set { this.workView = value; }
        }
    }
}
