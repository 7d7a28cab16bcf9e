/*
 * Shared base of file importers and exporters: IsExporter gives the direction, it lists supported
 * formats and file history, and Init takes the FileFormatterFactory.
 */
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Settings;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IFileFormatter
    {
        bool IsExporter { get; }
        bool RequiresSeek { get; }
        IEnumerable<IFileFormatDescriptor> SupportedFormats { get; }
        IEnumerable<IFileHistoryItem> FileHistory { get; }

        void Init(FileFormatterFactory formatterFactory);
    }
}
