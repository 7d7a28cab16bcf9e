/*
 * Describes a file format by its supported type, format name and default extension, rejecting null
 * or empty arguments and normalizing the text.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System;

namespace DortaTor.Csa.Evaluation.Data
{
    public class FileFormatDescriptor
        : IFileFormatDescriptor
    {
        public FileFormatDescriptor(Type supportedType, String formatName, String defaultExtension)
        {
            supportedType.AssertNotNull("supportedType");
            formatName.AssertNotNullOrEmpty("formatName");
            defaultExtension.AssertNotNullOrEmpty("defaultExtension");

            SupportedType = supportedType;
            FormatName = formatName.Trim();
            // Trimming happens before the dots are stripped, so " .csv " becomes "csv".
            DefaultExtension = defaultExtension.Trim().TrimStart('.');
        }

        public Type SupportedType { get; private set; }
        public string FormatName { get; private set; }
        public string DefaultExtension { get; private set; }
    }
}
