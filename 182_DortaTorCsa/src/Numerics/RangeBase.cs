using System;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Represents a range of values
    /// </summary>
    public abstract class RangeBase : IRange
    {
        /// <summary>
        /// The interface members forward to the abstract Do* methods. Subclasses keep typed storage
        /// while IRange exposes it as object and Type.
        /// </summary>
        Type IRange.DataType => DoGetType();

        /// <summary>
        /// The minimum value
        /// </summary>
        protected abstract void DoSetMin(object min);

        /// <summary>
        /// The maximum value
        /// </summary>
        protected abstract void DoSetMax(object max);

        /// <summary>
        /// Implemented by subclass to access min
        /// </summary>
        object IRange.Min => DoGetMin();

        /// <summary>
        /// Implemented by subclass to access max
        /// </summary>
        object IRange.Max => DoGetMax();

        /// <summary>
        /// Implemented by subclass for GetMin
        /// </summary>
        /// <returns></returns>
        protected abstract object DoGetMin();

        /// <summary>
        /// Implemented by subclass for GetMax
        /// </summary>
        /// <returns></returns>
        protected abstract object DoGetMax();

        /// <summary>
        /// Implemented by subclass that returns the type of the subclass typeof(T)
        /// </summary>
        /// <returns></returns>
        protected abstract Type DoGetType();
    }
}
