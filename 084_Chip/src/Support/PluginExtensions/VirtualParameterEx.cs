/*
 * Extends a virtual parameter with change tracking. Setting Data through this type marks Changed
 * when the value differs and stamps LastUpdated on every assignment, which TimedOut measures
 * against.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;

namespace Support.PluginExtensions
{
    public class VirtualParameterEx<T> : VirtualParameter<T> where T : IEquatable<T>, IComparable<T>
    {
        /// <summary>
        /// Set here but never cleared here; a caller has to reset it after handling the change.
        /// </summary>
        public bool Changed { get; set; }

        public DateTime LastUpdated { get; set; }

        public VirtualParameterEx(string name, string uid, T value, Widgets widget = Widgets.ToggleButton) : base(name, uid, value, widget)
        {
        }

        public VirtualParameterEx(string name, string uid, T value, T min, T max, T inc, Widgets widget = Widgets.ToggleButton) : base(name, uid, value, new VirtualRangeValidator<T>(min, max, inc), widget)
        {
        }

        public VirtualParameterEx(string name, string uid, T value, IEnumerable<EnumerationElement<T>> options, Widgets widget = Widgets.DropDown) : base(name, uid, value, new VirtualEnumerationValidator<T>(options), widget)
        {
        }

        public int IntData
        {
            get { return Convert.ToInt32(this.Data); }
            // Converts the int to the parameter's DataType and goes through the tracking Data
            // setter.
            set { Data = (T)Convert.ChangeType(value, DataType); }
        }

        /// <summary>
        /// Hides rather than overrides the base property, so the tracking applies only when the
        /// value is set through a VirtualParameterEx reference.
        /// </summary>
        public new T Data
        {
            get
            {
                return base.Data;
            }
            set
            {
                if (!value.Equals(base.Data))
                {
                    Changed = true;
                    base.Data = value;
                }
                LastUpdated = DateTime.Now;
            }
        }

        /// <summary>
        /// Example: with the last update 5 seconds ago and seconds 5, this returns true. Before any
        /// Data assignment LastUpdated is DateTime.MinValue, so it returns true.
        /// </summary>
        public bool TimedOut(double seconds)
        {
            var now = DateTime.Now;
            return ((now - LastUpdated).TotalSeconds >= seconds);
        }
    }
}
