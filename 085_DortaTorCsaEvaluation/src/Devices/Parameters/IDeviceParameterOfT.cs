using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Defines a strongly typed evaluation parameter
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public interface IDeviceParameter<TData> : IDeviceParameter
    {
        /// <summary>
        /// Typed versions that hide the untyped Data, Validator and GetData members.
        /// </summary>
        new TData Data { get; set; }

        new IValidator<TData> Validator { get; }

        new TData GetData(DeviceDataLevel level);

        /// <summary>
        /// Returns false and reports the validation result when the value is rejected.
        /// </summary>
        bool TrySetData(TData data, out ValidationResult result);
    }
}
