/*
 * Keeps a list of validation mediators and finds those that involve a given device parameter.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Collections.Generic;
using System.Linq;
namespace DortaTor.Csa.Evaluation.Devices
{
    public class DeviceValidationManager
    {
        private readonly List<IValidationMediator> mediators = new List<IValidationMediator>();
        public void AddMediator(IValidationMediator mediator)
        {
            // Null and already registered mediators are ignored, so each mediator appears at most
            // once.
            if (mediator == null || mediators.Contains(mediator))
            {
                return;
            }
            mediators.Add(mediator);
        }
        public void RemoveMediator(IValidationMediator mediator)
        {
            if (mediators.Contains(mediator))
            {
                mediators.Remove(mediator);
            }
        }
        public IEnumerable<IValidationMediator> GetMediators(IDeviceParameter parameter)
        {
            // The query is lazy and reads the list when enumerated, so adding or removing
            // mediators during that enumeration makes List throw.
            return mediators.Where(m => m.Parameters.Contains(parameter));
        }
    }
}
