/*
 * Carrier group whose standard is named "LTE"; it passes center frequency, power level and
 * priority unchanged to CarrierGroupBase and adds nothing else.
 */
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    internal class LTECarrierGroup : CarrierGroupBase
    {
        public LTECarrierGroup( double centerFrequency, double powerLevel, int priority ) : base( centerFrequency, powerLevel, priority )
        {

        }

        public override string StandardName { get { return "LTE"; } }
    }
}
