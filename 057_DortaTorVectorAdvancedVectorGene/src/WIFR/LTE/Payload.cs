/*
 * Holds one LTE payload placed on a slot and an inclusive range of resource blocks, with a source
 * that defaults to "Rand" and modulation that defaults to "QPSK". Overlaps reports whether two
 * payloads in the same slot share any resource block.
 */
using System;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    class Payload
    {
        public Payload(Int32 iD, Int32 slot, Int32 startRB, Int32 endRB)
        {
            ID = iD;
            Slot = slot;
            StartRB = startRB;
            EndRB = endRB;
        }

        public String Source { get; set; } = "Rand";

        public Int32 ID { get; set; }

        public Int32 Slot { get; set; }

        public Int32 StartRB { get; set; }

        public Int32 EndRB { get; set; }

        public double PL { get; set; }

        public String MT { get; set; } = "QPSK";

        /// <summary>
        /// For 5..10 against 8..12, the value 8 falls inside, so it returns true. For 5..10 against
        /// 0..20, neither endpoint falls inside, but the third test catches containment. Different
        /// slots always return false.
        /// </summary>
        public Boolean Overlaps(Payload other_payload)
        {
            if(Slot == other_payload.Slot)
            {
                if(WithinRB(other_payload.StartRB) || WithinRB(other_payload.EndRB) || (StartRB >= other_payload.StartRB && EndRB <= other_payload.EndRB))
                {
                    return true;
                }
            }

            return false;
        }

        private Boolean WithinRB(Int32 point)
        {
            return ((point >= StartRB) && (point <= EndRB));
        }
    }
}
