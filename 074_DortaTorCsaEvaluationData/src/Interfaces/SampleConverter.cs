using System.Collections.Generic;
namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// Converts a sequence of samples with a starting meta info to a converted sequence with a target meta info.
    /// </summary>
    /// <param name="convertFrom">The sequence of samples the convert from.</param>
    /// <param name="convertFromInfo">The starting converstion setting to convert from.</param>
    /// <param name="convertToInfo">The target converstion settings to convert to.</param>
    /// <returns>The converted sequence of samples.</returns>
    public delegate IEnumerable<double> SampleConverter(IEnumerable<double> convertFrom, IDataMetaInformation convertFromInfo, IDataMetaInformation convertToInfo);

}
