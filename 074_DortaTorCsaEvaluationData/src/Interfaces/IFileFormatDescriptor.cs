/*
 * Describes a file format: the data type it handles, its name and its default extension.
 */
using System;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IFileFormatDescriptor
    {
        Type SupportedType { get; }
        string FormatName { get; }
        string DefaultExtension { get; }
    }
}
