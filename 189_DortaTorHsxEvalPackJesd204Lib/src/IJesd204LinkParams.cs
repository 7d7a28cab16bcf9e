/*
 * Declares the settable JESD204 link settings that the transmit transport methods read.
 * Jesd204LinkParams implements it and adds SubClass and MFrames, which this contract leaves out.
 */
namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    public interface IJesd204LinkParams
    {
        uint L { get; set; }
        uint M { get; set; }
        uint F { get; set; }
        uint S { get; set; }
        uint N { get; set; }
        uint Np { get; set; }
        uint K { get; set; }
        uint E { get; set; }

        bool Scrambling { get; set; }
        uint DId { get; set; }
        uint BId { get; set; }
        uint CS { get; set; }
        bool HD { get; set; }
        uint CF { get; set; }
    }

}
