/*
 * Sample data whose unique id is updated from given meta information, along with a notification.
 */
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface ISampleDataUniqueId : ISampleData
    {
        void UpdateUniqueIdAndNotify(IDataMetaInformation metaData);
    }

}
