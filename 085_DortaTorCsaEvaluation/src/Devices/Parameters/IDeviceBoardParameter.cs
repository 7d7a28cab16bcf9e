/*
 * Pairs a reader and a writer of typed device parameter data; each exposes its parameters and
 * addresses a value either by parameter name or through the GetFirst or SetFirst shortcut, with
 * TData limited to IEquatable types.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    public interface IDeviceParameterDataProvider
    {
        IEnumerable<IDeviceParameter> DeviceParameters { get; }

        TData GetData<TData>(string parameterName) where TData : IEquatable<TData>;

        TData GetFirst<TData>() where TData : IEquatable<TData>;
    }

    public interface IDeviceParameterDataConsumer
    {
        IEnumerable<IDeviceParameter> DeviceParameters { get; }

        void SetData<TData>(string parameterName, TData data) where TData : IEquatable<TData>;

        void SetFirst<TData>(TData data) where TData : IEquatable<TData>;
    }
}
