using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines a memory map factory
    /// </summary>
    public interface IMemoryMapFactory
    {
        /// <summary>
        /// Create a memory map from a plugin id and optional file.
        /// </summary>
        /// <param name="pluginId">Plugin ID for xml search.</param>
        /// <param name="filePath">File to mmap (ie: YODA format .xml file).</param>
        /// <param name="pageFileName">Page file name get the variable "%PageFile%" replaced with the paged data.</param>
        /// <returns>Returns a memory map.</returns>
        IMemoryMap CreateMemoryMap(string pluginId, string filePath, string pageFileName);

        /// <summary>
        /// Create a memory map from an optional file.
        /// </summary>
        /// <param name="filePath">File to mmap (ie: YODA format .xml file).</param>
        /// <param name="pageFileName">Page file name get the variable "%PageFile%" replaced with the paged data.</param>
        /// <returns>Returns a memory map.</returns>
        [Obsolete("Use method that takes plugId instead")]
        IMemoryMap CreateMemoryMap(string filePath, string pageFileName);
    }
}
