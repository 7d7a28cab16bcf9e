/*
 * Contract for writing a collection of code modules to files under a directory.
 */
namespace DortaTor.Rosetta.Core
{

    public interface ICodeModuleCollection
    {

        void WriteToFiles(string directory);

    }

}
