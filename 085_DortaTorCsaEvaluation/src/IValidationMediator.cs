/*
 * Exposes a group of device parameters, a current ValidationResult, and an event that carries that
 * result when it changes.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation
{
    public interface IValidationMediator
    {
        event EventHandler<EventArgs<ValidationResult>> ValidationResultChanged;

        IEnumerable<IDeviceParameter> Parameters { get; }

        ValidationResult Result { get; }
    }
}
