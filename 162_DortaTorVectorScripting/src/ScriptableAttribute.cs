using System;

namespace DortaTor.Vector.Scripting
{
    /// <summary>
    /// Attribute for marking methods and properties Scriptable to CANoe and others.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true)]
    public class ScriptableAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets a user friendly name for the method or property.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a user friendly description for the method or property.
        /// </summary>
        public string Description
        {
            get;
            set;
        }
    }
}
