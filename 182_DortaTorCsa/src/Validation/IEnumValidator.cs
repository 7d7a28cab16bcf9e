/*
 * Adds named elements to a validator, each a string key paired with an object value.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Validation
{
    public interface IEnumValidator : IValidator
    {
        IEnumerable<KeyValuePair<string, object>> Elements { get; }
    }
}
