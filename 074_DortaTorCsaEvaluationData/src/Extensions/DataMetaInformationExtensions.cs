/*
 * Converts offset-binary samples to signed values by subtracting half the code range, writes a
 * note on a cloned copy of the metadata so the original is untouched, and passes that copy with
 * the converter to the data's own complex or real conversion.
 */
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Extensions
{
    public static class DataMetaInformationExtensions
    {
        public static void ApplyOffsetBinaryConversion(this IDataMetaInformation metaData, ISampleData data)
        {
            // With Resolution 12 the offset is 4096 / 2 = 2048, so raw 0 becomes -2048 and 4095
            // becomes 2047.
            double offset = Math.Pow(2, metaData.Resolution) / 2.0;
            var convertedMetaData = (DataMetaInformation)metaData.Clone();

            SampleConverter converter = (convertFrom, convertFromInfo, convertToInfo) =>
            {
                return convertFrom.Select(val => val - offset);
            };

            convertedMetaData.ConversionNotes = string.Format("Converted from OffsetBinary by offsetting values by -{0}", offset);

            IComplexSampleData complexData = data as IComplexSampleData;

            if (complexData != null && complexData.IsComplex)
            {
                complexData.ApplyComplexConversion(convertedMetaData, converter);
            }
            else
            {
                data.ApplyConversion(convertedMetaData, converter);
            }
        }
    }
}
