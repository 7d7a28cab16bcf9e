/*
 * Pairs a board reference with an interface object so it can be a combo box item; the list shows
 * the reference's DisplayName through ToString.
 */
namespace DortaTor.IXNEBEX.Interfaces
{
    public class EvalBoardComboBoxItem
    {
        public EvalBoardComboBoxItem(IEvalBoardInterface iface, EvalBoardRef device)
        {
            Device = device;
            Interface = iface;
        }

        public IEvalBoardInterface Interface { get; }

        public EvalBoardRef Device { get; }

        public override string ToString()
        {
            return Device.DisplayName;
        }

    }
}
