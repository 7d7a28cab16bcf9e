/*
 * Groups a format descriptor, a set of file names, a root file and an untyped data object.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IFileHistoryItem
    {
        IFileFormatDescriptor Format { get; }
        IEnumerable<string> Files { get; }
        string RootFile { get; }
        object Data { get; }
    }
}
