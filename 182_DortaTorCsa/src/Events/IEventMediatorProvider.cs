/*
 * Implemented by objects that hand out an EventMediator instance for others to use.
 */
namespace DortaTor.Csa.Events
{
    public interface IEventMediatorProvider 
    {
        EventMediator Mediator { get; }
    }
}
