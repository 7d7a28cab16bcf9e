/*
 * Generic factory that creates, looks up by id and releases service instances.
 */
namespace DortaTor.Csa.Factories
{
    public interface IGenericFactory
    {
        TService Create<TService>();
        TService GetById<TService>(string id);
        void Release<TService>(TService instance);
    }
}
