using System.Linq;
using DortaTor.Csa;

namespace Support.Lexicon
{
    /// <summary>
    /// Well-known first-party assemblies that are treated as part of the Lexicon key plugin.
    /// </summary>
    /// <remarks>
    /// Packaging engines use this list to stage the supported KeyRing layout:
    ///   - BaseKey: Lexicon.Key + Lexicon.Common + all dependencies from this list
    ///   - Any other project (non-key plugin): just that project's own outputs
    ///
    /// The list is intentionally conservative. Only add entries that are first-party and required
    /// for the Lexicon key runtime to function without missing DLL errors.
    /// </remarks>
    public static class KeyPluginProjects
    {
        /// <summary>
        /// Matched one entry at a time, so order has no effect and a duplicate entry changes
        /// nothing. An entry added here makes packaging engines bundle that assembly with the
        /// BaseKey.
        /// </summary>
        private static readonly string[] KeyPluginDependencies = new[]
        {
            // Hardware transport providers reachable from Lexicon key plugin and resource runtime.
            "Hardware.SdpSupport",
            "Hardware.IIOSupport",
            "Hardware.COMSupport",
            "Hardware.LinduinoSupport",
            "Hardware.UnifiedSpiMaster",
            "Hardware.HsdacSupport",
            "Hardware.DeviceApiSupport",

            // Support utilities referenced by key runtime and resource registration.
            "Support.IIO",
            "Support.BlockGallery",
            "Support.Lexicon",

            // Key/runtime/chip assemblies that are commonly used by key plugins.
            "Support.Keyring",
            "Chip.Generic",
            "Board.CsaControllers",
            "Board.Linduino",

            // CDL/Vector serialization assemblies referenced by generated CDL resources.
            "Vector.Common",
            "Vector.File",
        };

        /// <summary>
        /// Returns true if <paramref name="id"/> is a known Lexicon key-plugin dependency (case-insensitive).
        /// This method checks the hard-coded <see cref="KeyPluginDependencies"/> list used by packaging
        /// engines to decide which assemblies are safe to treat as part of the BaseKey bundle.
        /// </summary>
        public static bool IsKeyPluginDependency(string id)
        {
            // A null or empty id returns false before any comparison, so EqualsOrdinal is never
            // called on null. The match ignores case, so "support.iio" and "SUPPORT.IIO" both
            // count as the "Support.IIO" entry. The id must equal an entry exactly, so
            // "Vector.File.Extra" does not match.
            return !string.IsNullOrEmpty(id)
                   && KeyPluginDependencies.Any(p => id.EqualsOrdinal(p, true));
        }
    }
}
