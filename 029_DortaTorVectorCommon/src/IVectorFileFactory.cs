/*
 * Supplies a file filter and builds a generator control for a file.
 */
namespace DortaTor.Vector.Common
{
    public interface IVectorFileFactory
    {
        string FileExtensionFilter { get; }
        VectorGeneratorControl GenerateControl(string filePath, IVectorGeneratorParent parent);
    }
}
