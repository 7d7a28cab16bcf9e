using System;
using DortaTor.Csa.Interfaces;

namespace DortaTor.Csa.Transactions
{
    /// <summary>
    /// Assign the Name that is used to look up context property by name or index <see cref="IContextAware.ContextByName(string)"/> and <see cref="IContextAware.ContextByIndex(int)"/>
    /// This is quite similar to WPF XML Namespace mapping. <see cref="IContextAware"/> has how a context is set. It requires both the interface and the name.
    /// <example>
    /// [ContextName(typeof(IAssemblyProject))]
    /// public class AssemblyProjectTransaction:ContextTransaction {...}
    /// OR
    /// [ContextName("Custom3")]
    /// public class CustomContextTransaction:ContextTransaction{...}
    /// </example>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContextNameAttribute : Attribute
    {
        private readonly string name;

        /// <summary>
        /// TargetInterface is set only by this constructor; it stays null when a plain name is
        /// given.
        /// </summary>
        public ContextNameAttribute(Type targetInterface)
        {
            this.TargetInterface = targetInterface;
            this.name = targetInterface.ContextComponentName();
        }

        public ContextNameAttribute(string name)
        {
            this.name = name;
        }

        public Type TargetInterface { get; private set; }

        public string Name { get { return name; } }
    }
}
