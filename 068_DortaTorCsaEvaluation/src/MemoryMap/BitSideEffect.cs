namespace DortaTor.Csa.Evaluation.MemoryMap
{
    using System;

    /// <summary>
    /// Enumeration of known bit side effects.
    /// </summary>
    [Flags]
    public enum BitSideEffect : long
    {
        /// <summary>
        /// No side effects. As the zero value of a Flags enum, it cannot be tested with HasFlag
        /// because that always returns true.
        /// </summary>
        None = 0,

        /// <summary>
        /// Data bits are typically State related...and thus the
        /// data changes based not on Read/Write...but rather from some
        /// internal state change.
        /// </summary>
        Volatile = 1 << 0,

        /// <summary>
        /// Specifies the bit will read as value 0.
        /// </summary>
        ReadAsZero = 1 << 1,

        /// <summary>
        /// Specifies the bit will read as value 1.
        /// </summary>
        ReadAsOne = 1 << 2,

        /// <summary>
        /// Bits are read from...bits get value reset to pseudo-random state.
        /// </summary>
        ReadAsRandom = 1 << 3,

        /// <summary>
        /// Bits are read from...clearing the bitfield value.
        /// </summary>
        ClearOnRead = 1 << 4,

        /// <summary>
        /// Bits are read from...setting the bitfield value.
        /// </summary>
        SetOnRead = 1 << 5,

        /// <summary>
        /// Bits are read from...strobe cycle completed and bitfield value was cleared.
        /// </summary>
        ReadStrobeClear = 1 << 6 | 1 << 7 | 1 << 8,

        /// <summary>
        /// Bits are read from...strobe cycle completed.
        /// </summary>
        ReadStrobeComb = 1 << 9,

        /// <summary>
        /// Bits are written to...clearing the bitfield value with toggle behaviour.
        /// </summary>
        WriteOneToClear = 1 << 10,

        /// <summary>
        /// Bits are written to...setting the bitfield value with toggle behaviour.
        /// </summary>
        WriteOneToSet = 1 << 11,

        /// <summary>
        /// Bits are written to...inverting the bitfield value.
        /// </summary>
        WriteOneToToggle = 1 << 12,

        /// <summary>
        /// Bits are written to...clearing the bitfield value.
        /// </summary>
        WriteZeroToClear = 1 << 13,

        /// <summary>
        /// Bits are written to...setting the bitfield value.
        /// </summary>
        WriteZeroToSet = 1 << 14,

        /// <summary>
        /// Bits are written to...inverting the bitfield value.
        /// </summary>
        WriteZeroToToggle = 1 << 15,

        /// <summary>
        /// Bits are written to...clearing the bitfield value with toggle behaviour.
        /// </summary>
        WriteAnyToClear = 1 << 16,

        /// <summary>
        /// Bits are written to...setting the bitfield value with toggle behaviour.
        /// </summary>
        WriteAnyToSet = 1 << 17,

        /// <summary>
        /// Bits are written to...a strobe cycle started and bitfield value was cleared.
        /// </summary>
        WriteStrobeClear = 1 << 18 | 1 << 19 | 1 << 20 | 1 << 21 | 1 << 22 | 1 << 23,

        /// <summary>
        /// Bits are written to...a strobe cycle started, and the bitfield got cleared to 0 on the strobe cycle end.
        /// </summary>
        WriteStrobeOneClear = 1 << 24 | 1 << 25 | 1 << 26,

        /// <summary>
        /// Bits are written to... a strobe cycle started.
        /// </summary>
        WriteStrobeComb = 1 << 27,

        /// <summary>
        /// Input side-effect
        /// </summary>
        InputSideEffect = 1L << 28 | 1L << 29 | 1L << 30 | 1L << 31 | 1L << 32,

        /// <summary>
        /// Read side-effect.
        /// </summary>
        ReadEffect = ReadAsZero | ReadAsOne | ReadAsRandom | ClearOnRead | SetOnRead | ReadStrobeClear |
                     ReadStrobeComb,

        /// <summary>
        /// Write side-effect.
        /// </summary>
        WriteEffect = WriteOneToClear | WriteOneToSet | WriteOneToToggle | WriteZeroToClear |
                      WriteZeroToSet | WriteZeroToToggle | WriteAnyToClear | WriteAnyToSet |
                      WriteStrobeClear | WriteStrobeOneClear | WriteStrobeComb,

        /// <summary>
        /// Write or Input front-end side-effect.
        /// </summary>
        WriteOrInputEffect = WriteEffect | InputSideEffect,

        /// <summary>
        /// Straight write strobe side-effect.
        /// </summary>
        WriteStrobeEffect = WriteStrobeClear | WriteStrobeOneClear | WriteStrobeComb,
    }
}
