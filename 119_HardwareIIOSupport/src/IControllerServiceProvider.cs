/*
 * Exposes a controller's service connection and identifier; IIOBaseHandler calls
 * CheckControllerService before reading both.
 */
using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;

namespace Hardware.IIOSupport
{
    public interface IControllerServiceProvider
    {
        IControllerService ControllerService { get; }
        string ControllerIdentifier { get; }
        void CheckControllerService();
    }
}
