using System;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.HsdacSpiMaster
{
    internal static class HsdacFpgaRegisterMapExtension
    {
        /// <summary>
        /// Returns true if a regVal contains a 1 bit wide bitfield.
        /// </summary>
        /// <remarks>
        /// The bitfield and value return true if bitfield and value in a mask are both true. For instance, if the bitfield is bit 4 (mask = 0x0010) and regVal is 0x0033:
        /// <br/>Mask:           0010
        /// <br/>regVal:         0033
        /// <br/>------------------------
        /// <br/>(Mask & regval): 0010
        /// </remarks>
        /// <param name="regMap">The 1 bit wide bitfield to be tested</param>
        /// <param name="regVal">The value of a register to be tested</param>
        /// <returns>True if the regVal's value has the specified bit set</returns>
        internal static bool IsSet(this HsdacFpgaRegisterMap.BitField regMap, uint regVal)
        {
            // Wider fields are rejected because a multi-bit mask would only pass when every bit is
            // set.
            if (regMap.Width != 1)
            {
                throw new ArgumentException($"The BitField {regMap.Name} is {regMap.Width} bits wide. Can only test BitFields that are 1 bit wide.");
            }
            // Comparing the masked value to the whole mask, not just testing for nonzero, means a
            // mask of zero would always return true; with a one-bit field the two tests agree,
            // e.g. mask 0x0010 and regVal 0x0033 give 0x0010.
            return ((regMap.Mask & regVal) == regMap.Mask);
        }
    }
}
