/*
 * Plain mutable holder of a source string, DataMetaInformation and a long byte count, with no
 * logic.
 */
namespace DortaTor.Csa.Evaluation.Data
{                  
    internal class FileBackedRawSampleDataStub
    {
        public string FileSource { get; set; }

        public DataMetaInformation MetaInformation { get; set; }

        public long ConsumedBytes { get; set; }
    }
}
