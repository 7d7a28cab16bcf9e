namespace DortaTor.Csa.Hardware
{
    using System;
    using System.Linq;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Interfaces;

    /// <summary>
    /// Hardware based extension methods
    /// </summary>
    public static class HardwareExtensions
    {
        /// <summary>
        /// Retrieves the evaluation system information by hardware component ID
        /// </summary>
        /// <param name="repository">
        /// The repository to search in
        /// </param>
        /// <param name="hardwareId">
        /// The hardware id to search for
        /// </param>
        /// <returns>
        /// The component info if a match is found else null
        /// </returns>
        public static IComponentInfo FirstOrNullComponentInfo(this IEvalComponentRepository repository, string hardwareId)
        {
            // A stored HardwareId may list several comma-separated ids; each is trimmed and
            // compared ordinally, ignoring case, and the first component with any match wins.
            return repository.ComponentInfoCollection.OfType<IHardwareInfo>()
                                .FirstOrDefault(c => c.HardwareId.GetFlatCsvValues().Any(id => id.Trim().EqualsOrdinal(hardwareId, true))) as IComponentInfo;
        }
        /// <summary>
        /// Creates an unknown component if one matching a hardware ID.
        /// </summary>
        /// <param name="repository">
        /// The repository
        /// </param>
        /// <param name="hardwareId">
        /// The hardware ID
        /// </param>
        /// <param name="name">
        /// The unknown component name
        /// </param>
        /// <param name="description">
        /// The unknown component description
        /// </param>
        /// <returns>
        /// The <see cref="IEvalUnknownComponent"/>.
        /// </returns>
        public static IEvalUnknownComponent CreateUnknownComponentInfo(
            this IEvalComponentRepository repository, 
            string hardwareId, 
            string name, 
            string description)
        {
            // The cast throws InvalidCastException if the repository returns a component that is
            // not an IEvalUnknownComponent for this id.
            var unknownComponent = (IEvalUnknownComponent)repository.GetComponent(hardwareId);
            unknownComponent.SetInfoName(name);
            unknownComponent.SetInfoDescription(description);
            return unknownComponent;
        }

        /// <summary>
        /// Time a protocol operation may wait for the controller: the timeout set through the
        /// controller's <see cref="ITransportSettings"/> (WithTimeout) if any, else its default lock timeout.
        /// </summary>
        /// <param name="controller">The controller</param>
        /// <returns>The timeout in milliseconds</returns>
        public static int GetOperationTimeout(this IController controller)
        {
            ITransportSettings settings;
            if (controller.TryGetInterface(out settings) && settings.MilliTimeout.HasValue)
            {
                return settings.MilliTimeout.Value;
            }

            return controller.DefaultMilliTimeout;
        }
    }
}
