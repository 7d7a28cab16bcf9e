/*
 * A data set that can merge in another IDataSet according to a MergeOption.
 */
using DortaTor.Csa.Evaluation.Data.Enumerations;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IMergeableDataSet : IDataSet
    {
        void Merge(IDataSet other, MergeOption mode);
    }
}
