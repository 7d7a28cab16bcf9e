/*
 * Pairs an evaluation board reference with the interface it was found through, as one entry of a
 * combo box list.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    internal class EvalBoardComboBoxItem
    {
        EvalBoardRef dev;
        IEvalBoardInterface ifce;

        public EvalBoardComboBoxItem(IEvalBoardInterface iface,
            EvalBoardRef device)
        {
            dev = device;
            ifce = iface;
        }

        /// <summary>
        /// The entry's shown text is the board's DisplayName.
        /// </summary>
        public override string ToString()
        {
            return dev.DisplayName;
        }

        public IEvalBoardInterface Interface
        {
            get
            {
                return ifce;
            }
        }

        public EvalBoardRef Device
        {
            get
            {
                return dev;
            }
        }
    }

}
