/*
 * Keeps two sides of device parameters in step through a DeviceParameterConverter. A DataChanged
 * on a source runs Convert into the targets, and in two-way mode a DataChanged on a target runs
 * ConvertBack into the sources. Both directions and Refresh pass through Run, which refuses to
 * start while a conversion is under way, so the writes a conversion makes to the other side do not
 * echo back. Run turns a thrown exception into an error ValidationResult, stores it and raises
 * ValidationResultChanged. IsEnabled mutes only the change handlers, while Dispose unhooks them
 * and turns Run into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Joins source parameters to target parameters through a converter: a change of a source is converted into the
    /// targets and, two-way, a change of a target back into the sources. The result of the last conversion is the
    /// binding's validation result.
    /// </summary>
    public class DeviceParameterBinding : IValidationMediator, IDisposable
    {
        private readonly IDeviceParameter[] targets;
        private readonly IDeviceParameter[] sources;
        private ValidationResult result = ValidationResult.Success;
        private bool isConverting;
        private bool isDisposed;

        public DeviceParameterBinding(IEnumerable<IDeviceParameter> targets, IEnumerable<IDeviceParameter> sources,
            DeviceParameterConverter converter, DeviceParameterBindingMode mode = DeviceParameterBindingMode.TwoWay,
            IDevice targetParent = null, IDevice sourceParent = null)
        {
            targets.AssertNotNull(nameof(targets));
            sources.AssertNotNull(nameof(sources));
            converter.AssertNotNull(nameof(converter));

            // The arrays are taken once here, so later changes to the passed sequences do not
            // reach the binding.
            this.targets = targets.ToArray();
            this.sources = sources.ToArray();
            this.Converter = converter;
            this.Mode = mode;
            this.TargetParent = targetParent;
            this.SourceParent = sourceParent;
            this.IsEnabled = true;

            // Distinct hooks a parameter named twice only once, so one change runs one conversion,
            // not two.
            foreach (var source in this.sources.Distinct())
            {
                source.DataChanged += this.SourceDataChanged;
            }

            if (mode == DeviceParameterBindingMode.TwoWay)
            {
                // A parameter that is both source and target is hooked only as a source, so its
                // change runs Convert, never ConvertBack. Modes other than TwoWay hook no target
                // at all.
                foreach (var target in this.targets.Except(this.sources).Distinct())
                {
                    target.DataChanged += this.TargetDataChanged;
                }
            }
        }

        public event EventHandler<EventArgs<ValidationResult>> ValidationResultChanged;

        public IEnumerable<IDeviceParameter> Targets => this.targets;

        public IEnumerable<IDeviceParameter> Sources => this.sources;

        public DeviceParameterConverter Converter { get; }

        public object ConverterParameter
        {
            get => this.Converter.ConverterParameter;
            // The value is stored on the converter, so every binding built with the same converter
            // instance sees it.
            set => this.Converter.ConverterParameter = value;
        }

        public DeviceParameterBindingMode Mode { get; }

        public IDevice TargetParent { get; }

        public IDevice SourceParent { get; }

        /// <summary>
        /// Checked only by the two change handlers; Refresh runs whatever its value.
        /// </summary>
        public bool IsEnabled { get; set; }

        public IValidationMediator ValidationMediator => this;

        /// <summary>
        /// Sources come first, then targets, each parameter once.
        /// </summary>
        public IEnumerable<IDeviceParameter> Parameters => this.sources.Concat(this.targets).Distinct();

        public ValidationResult Result => this.result;

        /// <summary>
        /// Converts the current source data into the targets.
        /// </summary>
        public void Refresh()
        {
            // Runs even while IsEnabled is false; after Dispose it does nothing.
            this.Run(() => this.Converter.Convert(this.sources, this.targets));
        }

        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }

            // Set before unhooking, so any Run that starts from here on returns at once.
            this.isDisposed = true;
            foreach (var source in this.sources)
            {
                source.DataChanged -= this.SourceDataChanged;
            }

            foreach (var target in this.targets)
            {
                target.DataChanged -= this.TargetDataChanged;
            }
        }

        private void SourceDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            if (this.IsEnabled)
            {
                this.Refresh();
            }
        }

        private void TargetDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            if (this.IsEnabled)
            {
                this.Run(() => this.Converter.ConvertBack(this.targets, this.sources));
            }
        }

        private void Run(Action conversion)
        {
            // A conversion that changes the other side comes back here through its DataChanged: it is not run again.
            if (this.isConverting || this.isDisposed)
            {
                return;
            }

            ValidationResult newResult;
            // The flag is cleared in finally, so a failing conversion does not leave the binding
            // blocked for good.
            this.isConverting = true;
            try
            {
                conversion();
                newResult = ValidationResult.Success;
            }
            catch (Exception ex)
            {
                // Any exception from the converter, such as the InvalidCastException of a
                // parameter write, becomes an error result carrying its message instead of leaving
                // the event handler.
                newResult = new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, ex.Message);
            }
            finally
            {
                this.isConverting = false;
            }

            // The event fires only when the result is a different object and the two results are
            // not both none. An error result is built anew on each failure, so two failures in a
            // row raise the event twice, even with the same message.
            if (!ReferenceEquals(newResult, this.result) && !(newResult.IsNone && this.result.IsNone))
            {
                this.result = newResult;
                new EventArgs<ValidationResult>(newResult).Raise(this, ref this.ValidationResultChanged);
            }
        }
    }
}
