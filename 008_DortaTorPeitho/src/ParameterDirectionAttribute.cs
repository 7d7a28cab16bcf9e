namespace DortaTor.Peitho
{
    using System;

    /// <summary>
    /// Used to specify the direction of data for a parameter. 
    /// </summary>
    /// <remarks>
    /// Specifies how the .exe should place data into the API method.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public class ParameterDirectionAttribute : Attribute
    {
        /// <summary>
        /// InOut is In | Out, so HasFlag(In) is true for both In and InOut.
        /// </summary>
        [Flags]
        public enum Direction
        {
            In = 1,
            Out = 2,
            InOut = 3,
        }

        public Direction ParamDirection { get; }

        public ParameterDirectionAttribute(Direction direction)
        {
            this.ParamDirection = direction;
        }
    }
}
