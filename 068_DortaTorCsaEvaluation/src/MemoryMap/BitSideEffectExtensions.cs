/*
 * Queries and applies bit side effects. The target queries return true if any slice carries the
 * matching flags. ProcessSideEffects predicts the value a write should read back for
 * write-to-clear effects. CheckWriteStrobeAccess decides whether a read-only slice may still be
 * written because its field allows write strobes. Only write operations are processed; any other
 * operation returns the pending data unchanged and false.
 */
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public static class BitSideEffectExtensions
    {
        /// <summary>
        /// The write effects ProcessWriteSideEffects has a rule for.
        /// </summary>
        private static readonly BitSideEffect ProcessedWriteEffects = BitSideEffect.WriteAnyToClear | BitSideEffect.WriteOneToClear;

        public static bool HasReadEffects(this IBitTarget target)
        {
            return target.Slices.Any(sl => (sl.SideEffects & BitSideEffect.ReadEffect) != 0);
        }

        public static bool HasWriteOrInputEffects(this IBitTarget target)
        {
            return target.Slices.Any(sl => (sl.SideEffects & BitSideEffect.WriteOrInputEffect) != 0);
        }

        public static bool IsVolatile(this IBitTarget target)
        {
            return target.Slices.Any(sl => (sl.SideEffects & BitSideEffect.Volatile) != 0);
        }

        public static bool HasEffectsOrVolatile(this IBitTarget target)
        {
            // Any flag at all counts, including Volatile.
            return target.Slices.Any(sl => sl.SideEffects != BitSideEffect.None);
        }

        public static bool HasEffectsOrVolatile(this IBitSource source)
        {
            return source.SideEffects != BitSideEffect.None;
        }

        public static bool CanProcessSideEffects(this BitSideEffect effects, BitOperation operation)
        {
            // Compared with ==, so an operation with extra flags besides Write is not treated as
            // processable.
            return operation == BitOperation.Write && (effects & ProcessedWriteEffects) != 0;
        }

        public static bool ProcessSideEffects(this BitSideEffect effects, BitOperation operation, BigInteger oldData, BigInteger pendingData, int width, out BigInteger expectedData)
        {
            if (operation == BitOperation.Write)
            {
                return ProcessWriteSideEffects(effects, oldData, pendingData, width, out expectedData);
            }

            // Non-write operations expect to read back exactly what was pending.
            expectedData = pendingData;
            return false;
        }

        public static bool CheckWriteStrobeAccess(this IBitSlice slice)
        {
            slice.AssertNotNull(nameof(slice));

            if (slice.AccessMode != BitAccessMode.ReadOnly)
            {
                return false;
            }

            // Also false when the slice's source element does not implement IWriteStrobeBehaviour.
            if (!(slice.SourceBinding.Element is IWriteStrobeBehaviour strobeBehaviour))
            {
                return false;
            }

            return strobeBehaviour.WriteStrobeAccess && (slice.SideEffects & BitSideEffect.WriteStrobeEffect) != 0;
        }

        private static bool ProcessWriteSideEffects(this BitSideEffect effects, BigInteger oldData, BigInteger pendingData, int width, out BigInteger expectedData)
        {
            // Keeps only the bits in WriteOrInputEffect. The checks below use ==, so a mix of
            // several write effects matches neither rule and falls through to unchanged data.
            effects &= BitSideEffect.WriteOrInputEffect;

            // A single bit written as one with write-one-to-clear is expected to read back as zero.
            if (effects == BitSideEffect.WriteOneToClear && width == 1 && pendingData == BigInteger.One)
            {
                // Example: width 1, pendingData 1 gives expectedData 0. Wider fields, or writing
                // 0, fall through unchanged.
                expectedData = pendingData.SetBit(0, BigInteger.Zero);
                return true;
            }

            // If side effect on write is write-any-to-clear, data are expected to be written as zero.
            if (effects == BitSideEffect.WriteAnyToClear)
            {
                // Applies at any width and for any pending value.
                expectedData = BigInteger.Zero;
                return true;
            }

            expectedData = pendingData;
            return false;
        }
    }
}
