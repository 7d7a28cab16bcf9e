/*
 * A StandardMemoryChip whose global bit access mode is always WriteOnly; its constructors only
 * forward to the base ones.
 */
namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    using MemoryMap;
    using Control;

    public class WriteOnlyMemoryChip : StandardMemoryChip
    {
        public WriteOnlyMemoryChip()
        {
        }

        public WriteOnlyMemoryChip(IMemoryMap memoryMap)
            : base(memoryMap)
        {
        }

        public WriteOnlyMemoryChip(IRegisterController registerController)
            : base(registerController)
        {
        }

        public WriteOnlyMemoryChip(IRegisterController registerController, IMemoryMap memoryMap)
            : base(registerController, memoryMap)
        {
        }

        /// <summary>
        /// Returns the same value for every instance, whatever memory map or controller it was
        /// built with.
        /// </summary>
        public override BitAccessMode GlobalBitAccessMode
        {
            get { return BitAccessMode.WriteOnly; }
        }
    }
}
