using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    /// Base of the view models of a memory map's parts (the map, register maps, registers, functional and
    /// page groups): the element shown and the mediator that brings its events to the UI thread.
    /// </summary>
    /// <typeparam name="TElement">The memory map element shown.</typeparam>
    public abstract class MemoryMapElementViewModelBase<TElement> : ViewModelBase
        where TElement : class, IMemoryMapElement
    {
        /// <summary>
        /// Makes a view model that shows no element yet.
        /// </summary>
        protected MemoryMapElementViewModelBase()
        {
        }

        protected MemoryMapElementViewModelBase(TElement element, EventMediator mediator)
        {
            element.AssertNotNull(nameof(element));
            Element = element;
            Mediator = mediator;
        }

        /// <summary>
        /// Gets the element shown.
        /// </summary>
        public TElement Element { get; private set; }

        /// <summary>
        /// Gets the name of the element shown.
        /// </summary>
        public string Name => Element?.Name ?? string.Empty;

        /// <summary>
        /// Gets the mediator for the element's events.
        /// </summary>
        public EventMediator Mediator { get; protected set; }
    }
}
