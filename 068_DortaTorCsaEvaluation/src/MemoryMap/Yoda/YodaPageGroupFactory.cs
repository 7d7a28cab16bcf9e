using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    /// <summary>
    /// Converts YODA page masks into DPP page groups.
    /// </summary>
    internal class YodaPageGroupFactory
    {
        /// <summary>
        /// Creates a DPP page group from a YODA memory map page mask.
        /// </summary>
        /// <param name="pageMask">The page mask to convert.</param>
        /// <param name="pageCount">The number of pages of the mask.</param>
        /// <returns>A corresponding DPP page group.</returns>
        public static PageGroup CreatePageGroup(ModulePageMask pageMask, int pageCount)
        {
            // The SW name is preferred; Name is the fallback when the SW name is null, empty or
            // whitespace.
            pageMask.AssertParameterNotNull(nameof(pageMask));

            // UID and Name are required in the level up. For compatibility, SW\HW Name are populated in the YODA factory.
            var name = pageMask.SWName;
            if (string.IsNullOrWhiteSpace(name))
            {
                name = pageMask.Name;
            }

            return new PageGroup(pageMask.UID, name, pageCount);
        }
    }
}
