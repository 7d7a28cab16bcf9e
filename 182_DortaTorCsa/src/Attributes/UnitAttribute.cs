using System;

namespace DortaTor.Csa.Attributes
{
    /// <summary>
    /// Unit in which a property's value is given, e.g. "Hz".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class UnitAttribute : Attribute
    {
        public UnitAttribute(string unit)
        {
            this.Unit = unit;
        }

        public string Unit { get; }
    }
}
