namespace DortaTor.Csa.IIOWCFServerHelper.ServiceImplementations
{
    using DortaTor.Csa.WCFServiceUtility.Messages;
    using System.ServiceModel;
    using WCFServiceUtility.ServiceInterfaces;
    using WCFServiceUtility.InfoObjects;
    using iio;

}
