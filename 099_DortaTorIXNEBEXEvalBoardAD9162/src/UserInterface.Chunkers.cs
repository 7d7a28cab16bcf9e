// Written for this build: the chunkers that the download handler hands to the background download, which no
// file held. One per vector chosen, in the order of the converters; "None" gives zeros; a shorter vector is padded
// with zeros to the longer one when the download runs.
using System.Linq;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.VectorChunker;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    internal partial class UserInterface
    {
        private IVectorChunker[] CreateVectorChunkers(IDataVector[] vectors)
        {
            return vectors.Select(v => v is NullVector
                ? new DataChunker(0d, 1)
                : new DataChunker(v.Data) { SampleResolution = v.Resolution }).ToArray<IVectorChunker>();
        }
    }
}
