using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    /// <summary>
    /// A converter for YODA side effects.
    /// </summary>
    public static class YodaSideEffectConverter
    {
        /// <summary>
        /// Lookup misses leave the result as None, so unknown effect names are silently ignored.
        /// </summary>
        private static readonly StringKeyDictionary<BitSideEffect> ReadEffects = new StringKeyDictionary<BitSideEffect>
        {
            { "none", BitSideEffect.None },
            { "zero", BitSideEffect.ReadAsZero },
            { "one", BitSideEffect.ReadAsOne },
            { "unknown", BitSideEffect.ReadAsRandom },
            { "clear", BitSideEffect.ClearOnRead },
            { "set", BitSideEffect.SetOnRead }
        };

        private static readonly StringKeyDictionary<BitSideEffect> WriteEffects = new StringKeyDictionary<BitSideEffect>
        {
            { "none", BitSideEffect.None },
            { "onetoclear", BitSideEffect.WriteOneToClear },
            { "onetoset", BitSideEffect.WriteOneToSet },
            { "onetotoggle", BitSideEffect.WriteOneToToggle },
            { "zerotoclear", BitSideEffect.WriteZeroToClear },
            { "zerotoset", BitSideEffect.WriteZeroToSet },
            { "clear", BitSideEffect.WriteAnyToClear },
            { "set", BitSideEffect.WriteAnyToSet },
        };

        /// <summary>
        /// Converts a YODA read side effect to corresponding DPP side effects.
        /// </summary>
        /// <param name="effect">The side effect to convert.</param>
        /// <returns>A corresponding <see cref="BitSideEffect"/>.</returns>
        public static BitSideEffect ConvertReadSideEffect(string effect)
        {
            BitSideEffect result = BitSideEffect.None;

            // TryGetValue resets result on a miss. None is returned because it is also the enum
            // default.
            ReadEffects.TryGetValue(effect ?? string.Empty, out result);

            return result;
        }

        /// <summary>
        /// Converts a YODA read strobe side effect to corresponding DPP side effects.
        /// </summary>
        /// <param name="effect">The side effect to convert.</param>
        /// <returns>A corresponding <see cref="BitSideEffect"/>.</returns>
        public static BitSideEffect ConvertReadStrobeEffect(string effect)
        {
            if (string.IsNullOrWhiteSpace(effect) || effect.EqualsOrdinal("none", ignoreCase: true))
            {
                return BitSideEffect.None;
            }

            // Any value other than none or combinatorial is treated as a clearing strobe.
            return effect.EqualsOrdinal("combinatorial", ignoreCase: true) ? BitSideEffect.ReadStrobeComb : BitSideEffect.ReadStrobeClear;
        }

        /// <summary>
        /// Converts a YODA write side effect to corresponding DPP side effects.
        /// </summary>
        /// <param name="effect">The side effect to convert.</param>
        /// <returns>A corresponding <see cref="BitSideEffect"/>.</returns>
        public static BitSideEffect ConvertWriteSideEffect(string effect)
        {
            BitSideEffect result = BitSideEffect.None;

            WriteEffects.TryGetValue(effect ?? string.Empty, out result);

            return result;
        }

        /// <summary>
        /// Converts a YODA write strobe side effect to corresponding DPP side effects.
        /// </summary>
        /// <param name="effect">The side effect to convert.</param>
        /// <returns>A corresponding <see cref="BitSideEffect"/>.</returns>
        public static BitSideEffect ConvertWriteStrobeEffect(string effect)
        {
            if (string.IsNullOrWhiteSpace(effect) || effect.EqualsOrdinal("none", ignoreCase: true))
            {
                return BitSideEffect.None;
            }

            // This is a substring check, so any value containing "one" maps to a one-clear strobe
            // before combinatorial is tested.
            if (effect.Contains("one", ignoreCase: true))
            {
                return BitSideEffect.WriteStrobeOneClear;
            }

            return effect.EqualsOrdinal("combinatorial", ignoreCase: true) ? BitSideEffect.WriteStrobeComb : BitSideEffect.WriteStrobeClear;
        }

        /// <summary>
        /// Converts a YODA input side effect to corresponding DPP side effects.
        /// </summary>
        /// <param name="effect">The side effect to convert.</param>
        /// <returns>A corresponding <see cref="BitSideEffect"/>.</returns>
        public static BitSideEffect ConvertInputSideEffect(string effect)
        {
            if (string.IsNullOrWhiteSpace(effect) || effect.EqualsOrdinal("none", ignoreCase: true))
            {
                return BitSideEffect.None;
            }

            // Any input effect other than none maps to a generic input side effect.
            return BitSideEffect.InputSideEffect;
        }
    }
}
