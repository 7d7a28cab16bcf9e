/*
 * Defines a board subclass that adds no behavior and hands its chip factory to the base
 * constructor.
 */
using System.Windows;
using DortaTor.Csa.Evaluation.Chips;
using Board.CsaControllers;

namespace Board.AD9129
{
    public class AD9129Board : HsdacControllerBoard
    {
        public AD9129Board(IChipFactory chipFactory)
            : base(chipFactory)
        {
        }
    }
}
