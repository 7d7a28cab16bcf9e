/*
 * Resolves a clock board's product id to the installed evaluation component in the shared
 * repository, and fails with a no-matching-device error when nothing installed matches.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;

namespace DortaTor.Csa.Hardware.ClockSupport
{
    internal partial class ClockSystemInfoBuilder
    {
        /// <summary>
        /// Gets the installed component whose hardware ids hold productId ("VID#PID" or "VID#PID#BoardId").
        /// </summary>
        private IEvalComponent LookupProduct(string productId)
        {
            // A null repo is reported the same way as a missing or uninstalled component.
            IComponentInfo componentInfo = repo?.FirstOrNullComponentInfo(productId);
            if (componentInfo == null || !componentInfo.IsInstalled)
            {
                throw ClockEvalError.ERR_NO_MATCHING_DEVICE.Wrap("No installed component for clock board " + productId);
            }

            return repo.GetComponent(componentInfo.ComponentId);
        }
    }
}
