using System;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Typed device parameter: keeps the data of each <see cref="DeviceDataLevel"/>, validates what is set and raises
    /// DataChanged from the derived class's DoSetData.
    /// </summary>
    public abstract class DeviceParameterBase<TData> : DeviceParameterBase, IDeviceParameter<TData>
    {
        protected DeviceParameterBase(string name, string uniqueId)
            : this(name, uniqueId, Widgets.None)
        {
        }

        protected DeviceParameterBase(string name, string uniqueId, Widgets widget)
            : base(name, uniqueId, widget)
        {
        }

        protected DeviceParameterBase(string name, string uniqueId, string description, Widgets widget)
            : base(name, uniqueId, description, widget)
        {
        }

        public override Type DataType => typeof(TData);

        public abstract IValidator<TData> Validator { get; }

        public new TData Data
        {
            get
            {
                this.AccessControl.AssertAccess(AccessLevel.Public);
                lock (this.AccessControl)
                {
                    return this.GetData(DeviceDataLevel.Software);
                }
            }
            set
            {
                this.TrySetData(value, out _);
            }
        }

        public abstract TData GetData(DeviceDataLevel level);

        public bool TrySetData(TData data, out ValidationResult result)
        {
            return this.TrySetData(DeviceDataLevel.Software, data, out result);
        }

        /// <summary>
        /// Sets the data of one level when the validator accepts it; a refused value leaves the data as it was.
        /// Protected, so that the public TrySetData, which VectorBuilderBase looks up by name, is the only one.
        /// </summary>
        protected bool TrySetData(DeviceDataLevel level, TData data, out ValidationResult result)
        {
            result = this.Validator?.Validate(data) ?? ValidationResult.Success;
            if (result.IsError)
            {
                return false;
            }

            this.DoSetData(level, data);
            return true;
        }

        public override void SetToDefault()
        {
            this.TrySetData(this.GetData(DeviceDataLevel.Default), out _);
        }

        protected abstract void DoSetData(DeviceDataLevel level, TData data);

        protected override object CastDataToObject(DeviceDataLevel level) => this.GetData(level);

        protected override IValidator DoGetValidator() => this.Validator;
    }
}
