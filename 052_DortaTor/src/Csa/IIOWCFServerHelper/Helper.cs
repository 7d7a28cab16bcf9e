namespace DortaTor.Csa.IIOWCFServerHelper
{
    using System;

    /// <summary>
    /// Helper Class
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Asserts the not null.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <exception cref="System.ArgumentNullException">Thrown If instance is null</exception>
        public static void AssertNotNull(this object instance, string name, string message = null)
        {
            // Extension on object, so it also works on a null receiver; a reference equality check
            // is enough since boxed value types are never null.
            if (instance == null)
            {
                // The parameter name is passed through so callers see which argument failed; an
                // explicit message replaces the default text.
                throw new ArgumentNullException(name, message ?? name + " cannot be null");
            }
        }
    }
}
