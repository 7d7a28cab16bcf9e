using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents several extended functionalities for the <see cref="IRegister"/> type.
    /// </summary>
    public static class RegisterExtensions
    {
        /// <summary>
        /// Determines whether the specified register is dirty an thus requires
        /// to perform a hardware update.
        /// </summary>
        /// <param name="register">The register.</param>
        /// <returns>
        ///   <c>true</c> if the specified register is dirty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDirty(this IRegister register)
        {
            register.AssertNotNull(nameof(register));
            // Extension overloads bind at compile time, so a paged register typed as IRegister is
            // routed to the paged overload here.
            var pagedRegister = register as IPagedRegister;
            if (pagedRegister == null)
            {
                // An unpaged register relies on its State alone.
                return register.State == BitElementState.Dirty;
            }
            else
            {
                return pagedRegister.IsDirty();
            }
        }

        /// <summary>
        /// Determines whether the specified register is dirty an thus requires
        /// to perform a hardware update.
        /// </summary>
        /// <param name="register">The register.</param>
        /// <returns>
        ///   <c>true</c> if the specified register is dirty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDirty(this IPagedRegister register)
        {
            register.AssertNotNull(nameof(register));
            // Any dirty page makes the register dirty; with zero pages, only the global bits
            // decide.
            for (int i = 0; i < register.PageGroup.PageCount; ++i)
            {
                if (register.GetState(i) == BitElementState.Dirty)
                {
                    return true;
                }
            }

            return register.IsGlobalSectionDirty();
        }

        /// <summary>
        /// Determines whether the specified register's global section is dirty an thus requires
        /// to perform a hardware update.
        /// </summary>
        /// <param name="register">The register.</param>
        /// <returns>
        ///   <c>true</c> if the specified register is dirty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsGlobalSectionDirty(this IPagedRegister register)
        {
            register.AssertNotNull(nameof(register));

            // Invert paged mask to get global bits
            var globalMask = register.PagedSectionMask.InvertBits(register.Width - 1, 0);
            // Only global bits are compared. For example, width 8 with paged mask 0xF0 gives
            // global mask 0x0F, so software 0x35 and cache 0x45 are not dirty.
            var softData = register.GetData(DeviceDataLevel.SoftwareData);
            var cacheData = register.GetData(DeviceDataLevel.Cache);

            return (softData & globalMask) != (cacheData & globalMask);
        }
    }
}
