namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// A container class for the info of the <see cref="CustomObjectNode"/>
    /// </summary>
    public class CustomObjectInfo : IComponentInfo
    {
        /// <summary>
        /// Values are stored as given without checks; CustomObjectNode validates id and name first.
        /// </summary>
        public CustomObjectInfo(string componentId, string name, string description)
        {
            ComponentId = componentId;
            Name = name;
            Description = description;
        }

        public string ComponentId { get; }

        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// Reported as installed whatever the arguments.
        /// </summary>
        public bool IsInstalled => true;
    }
}
