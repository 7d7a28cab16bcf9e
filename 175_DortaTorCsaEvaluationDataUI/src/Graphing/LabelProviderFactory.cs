using DortaTor.Csa.Factories;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
    /// <summary>
    /// Class that provides access to the registered label provider instances.
    /// </summary>
    public class LabelProviderFactory
    {
        /// <summary>
        /// The components manager used to get/release label provider instances.
        /// </summary>
        private static IGenericFactory factory;

        /// <summary>
        /// Collection of current label providers.
        /// </summary>
        private static List<ILabelProvider> labelProviders;

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelProviderFactory" /> class.
        /// </summary>
        /// <param name="genericFactory">The components manager.</param>
        /// <param name="labelProviders">The collection of current label provider instances.</param>
        public LabelProviderFactory(IGenericFactory genericFactory, IEnumerable<ILabelProvider> labelProviders)
        {
            // Both fields are static, so constructing another instance replaces the factory and
            // provider list for every caller.
            factory = genericFactory;
            LabelProviderFactory.labelProviders = labelProviders.ToList();
        }

        /// <summary>
        /// Gets the read-only collection of currently registered label providers.
        /// </summary>
        /// <returns>The list of currently registered label providers.</returns>
        public static ReadOnlyCollection<ILabelProvider> GetLabelProviders()
        {
            // Throws NullReferenceException if no instance has been constructed yet.
            return labelProviders.AsReadOnly();
        }

        /// <summary>
        /// Gets the specified <see cref="ILabelProvider" /> instance.
        /// </summary>
        /// <param name="name">The name of the label provider to get.</param>
        /// <returns>The specified label provider.</returns>
        public static ILabelProvider GetLabelProvider(string name)
        {
            try
            {
                // Any failure from the factory is replaced with InvalidDataException naming the
                // requested provider, and the original exception is discarded.
                return factory.GetById<ILabelProvider>(name);
            }
            catch
            {
                throw new System.IO.InvalidDataException("\"{0}\" is not a valid label provider component name".FormatCurrent(name));
            }
        }

        /// <summary>
        /// Releases the specified label provider instance.
        /// </summary>
        /// <param name="labelProviderToRelease">The label provider instance to release.</param>
        public static void ReleaseLabelProvider(ILabelProvider labelProviderToRelease)
        {
            // A null provider is ignored rather than passed to the factory.
            if (labelProviderToRelease != null)
            {
                factory.Release(labelProviderToRelease);
                return;
            }
        }
    }
}
