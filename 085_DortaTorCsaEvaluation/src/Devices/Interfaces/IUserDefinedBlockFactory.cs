/*
 * Hands out user-defined blocks by id and takes them back through Release.
 */
namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface IUserDefinedBlockFactory
    {
        Block GetUserDefinedBlock(string id);
        void Release(Block block);
    }
}
