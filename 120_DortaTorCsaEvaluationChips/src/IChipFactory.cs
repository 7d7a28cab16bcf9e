/*
 * Declares how a chip is obtained by component ID and later handed back through Release.
 */
namespace DortaTor.Csa.Evaluation.Chips;
public interface IChipFactory {
    ChipBase GetChip(string componentId);
    void Release(ChipBase chip);
}
