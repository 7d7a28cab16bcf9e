using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Evaluation.Devices;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// Creates the blocks of loaded diagrams by the component name that their shapes saved, and
    /// releases them when their shapes let them go.
    /// </summary>
    public sealed class BlockFactory
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, Type> blockTypes;

        /// <summary>
        /// Creates a block of the type whose component name is given; null for a name no block type has.
        /// </summary>
        public static Block GetBlock(string componentName)
        {
            if (string.IsNullOrEmpty(componentName))
            {
                return null;
            }

            lock (Gate)
            {
                if (blockTypes == null || !blockTypes.ContainsKey(componentName))
                {
                    blockTypes = FindBlockTypes();
                }
            }

            return blockTypes.TryGetValue(componentName, out var type) ? (Block)Activator.CreateInstance(type) : null;
        }

        public static void ReleaseBlock(Block block)
        {
            block?.Dispose();
        }

        /// <summary>
        /// Gets the block types of an assembly that a diagram can create (those whose types load).
        /// </summary>
        public static IEnumerable<Type> GetBlockTypes(Assembly assembly)
        {
            Type[] exported;
            try
            {
                exported = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                exported = ex.Types.Where(t => t != null).ToArray();
            }

            return exported.Where(IsCreatableBlock);
        }

        private static Dictionary<string, Type> FindBlockTypes()
        {
            var types = new Dictionary<string, Type>();
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(GetBlockTypes))
            {
                types[type.ComponentName()] = type;
            }

            return types;
        }

        private static bool IsCreatableBlock(Type type)
        {
            try
            {
                return typeof(Block).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                // A type whose fields need an assembly that is not there is no block this program can create.
                return false;
            }
        }
    }
}
