using System;
using System.Linq;
using DortaTor.Csa.Interfaces;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// A simple implementation of a class that determines if two eval system configurations are the same.
    /// Two configurations are considered the same if they have at least the same components.
    /// </summary>
    public class SimpleEvalSystemComparer : IEvalSystemComparer
    {
        #region Public Methods

        /// <summary>
        /// Returns a value indicating whether the given hardware info has the same components than the given eval system info.
        /// </summary>
        public bool IsMatch(IEvalSystemInfo softwareInfo, IEvalSystemInfo hardwareInfo)
        {
            // Both sides are ordered by ComponentId, ignoring case, and then compared pairwise.
            // SequenceEqual needs equal counts, so an extra component on either side gives false.
            softwareInfo.AssertNotNull(nameof(softwareInfo));
            hardwareInfo.AssertNotNull(nameof(hardwareInfo));

            // Create a list of all components on the hardware
            var hardwareComponents = hardwareInfo.Components
                .OrderBy(c => c.Info.ComponentId, StringComparer.OrdinalIgnoreCase);

            // Create a list of all components on the software
            var softwareComponents = softwareInfo.Components
                .OrderBy(c => c.Info.ComponentId, StringComparer.OrdinalIgnoreCase);

            // If they have the same components then return true, otherwise return false
            return hardwareComponents.SequenceEqual(softwareComponents, componentComparer);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// One comparer instance is reused for every IsMatch call.
        /// </summary>
        private ComponentComparer componentComparer = new ComponentComparer();

        #endregion
    }
}
