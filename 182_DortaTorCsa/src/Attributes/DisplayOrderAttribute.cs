using System;

namespace DortaTor.Csa.Attributes
{
    /// <summary>
    /// Position of a property among the others when its settings are shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DisplayOrderAttribute : Attribute
    {
        public DisplayOrderAttribute(int order)
        {
            this.Order = order;
        }

        public int Order { get; }
    }
}
