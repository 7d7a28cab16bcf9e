using System.Collections.Generic;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Class interface for configuring objects.
    /// </summary>
    public interface IConfigurator
    {
        /// <summary>
        /// Gets a list of potential target names that exist for Configurable objects within the Configurator.
        /// </summary>
        IEnumerable<string> ConfigTargetNames { get;  }

        /// <summary>
        /// Configures the target.
        /// </summary>
        /// <param name="target">The target object to be configured.</param>
        void Configure(IConfigurable target);
    }
}
