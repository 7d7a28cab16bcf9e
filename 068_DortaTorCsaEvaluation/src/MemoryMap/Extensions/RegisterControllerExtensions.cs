using System;

using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.MemoryMap.Extensions
{
    /// <summary>
    /// A collection of extension methods for the <see cref=" IRegisterController"/> interface.
    /// </summary>
    public static class RegisterControllerExtensions
    {
        /// <summary>
        /// Gets the first ancestor of the given <paramref name="registerController"/> of type <typeparamref name="T"/>.
        /// </summary>
        /// <param name="registerController">The register controller being operated on.</param>
        /// <typeparam name="T">Type of the ancestor to look for</typeparam>
        /// <returns>The first ancestor of type <typeparamref name="T"/> if it exist, otherwise null.</returns>
        public static T FirstParentOfType<T>(this IRegisterController registerController) where T : class
        {
            // The walk starts at the controller's parent, so the controller itself is never
            // returned even if it is a T.
            for (IObjectNode parent = registerController.Parent; parent != null; parent = parent.Parent)
            {
                T parentMatch = parent as T;
                if (parentMatch != null)
                {
                    return parentMatch;
                }
            }

            // Also returned when the controller has no parent.
            return null;
        }
    }
}
