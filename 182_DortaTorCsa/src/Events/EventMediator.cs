namespace DortaTor.Csa.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Extensions;

    /// <summary>EventMediator class.</summary>
    public class EventMediator : IDisposable
    {
        /// <summary>The lock object.</summary>
        private readonly object lockObject = new object();

        /// <summary>The collection of handlers.</summary>
        private readonly Dictionary<Delegate, IEventHandlerObject> handlers = new Dictionary<Delegate, IEventHandlerObject>();

        /// <summary>The queue of events to signal later.</summary>
        private List<IEventItem> items = new List<IEventItem>();

        /// <summary>The suspend count.</summary>
        private int suspendCount;

        /// <summary>Gets the handler count.</summary>
        public int HandlerCount
        {
            get
            {
                // The value is the number of registered handlers. Objects returned by
                // RemoveHandler for unknown actions are not counted.
                return this.handlers.Count;
            }
        }

        /// <summary>Gets a value indicating whether is queuing events.</summary>
        public bool IsQueuing
        {
            get
            {
                // Also called from RemoveHandler and PostHandler while the lock is already held.
                // Monitor locks are reentrant on the same thread, so the nested lock does not
                // deadlock.
                lock (this.lockObject)
                {
                    return this.suspendCount > 0;
                }
            }
        }

        /// <summary>The dispose.</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates an event handler object.
        /// </summary>
        /// <param name="action">The event callback action.</param>
        /// <returns>An EventHandlerObject</returns>
        public EventHandlerObject<EventArgs> CreateHandler(Action<object, EventArgs> action)
        {
            return this.CreateHandler<EventArgs>(action);
        }

        /// <summary>Creates a handler.</summary>
        /// <param name="action">The event callback action.</param>
        /// <typeparam name="TEventArgs">The EventArgs type.</typeparam>
        /// <returns>An EventHandlerObject&lt;TEventArgs&gt;</returns>
        public EventHandlerObject<TEventArgs> CreateHandler<TEventArgs>(Action<object, TEventArgs> action) where TEventArgs : EventArgs
        {
            action.AssertNotNull("action");

            lock (this.lockObject)
            {
                var handlerObject = new EventHandlerObject<TEventArgs>(this, action);
                // The key is the action delegate itself. Registering an equal delegate a second
                // time, with the same target and method, makes Dictionary.Add throw
                // ArgumentException.
                this.handlers.Add(handlerObject.Action, handlerObject);
                return handlerObject;
            }
        }

        /// <summary>Removes a handler.</summary>
        /// <param name="action">The event callback action.</param>
        /// <returns>The removed or a new unregistered EventHandlerObject.</returns>
        public EventHandlerObject<EventArgs> RemoveHandler(Action<object, EventArgs> action)
        {
            return this.RemoveHandler<EventArgs>(action);
        }

        /// <summary>Removes a handler.</summary>
        /// <param name="action">The event callback action.</param>
        /// <typeparam name="TEventArgs">The EventArgs type.</typeparam>
        /// <returns>The removed or a new unregistered EventHandlerObject.</returns>
        public EventHandlerObject<TEventArgs> RemoveHandler<TEventArgs>(Action<object, TEventArgs> action) where TEventArgs : EventArgs
        {
            lock (this.lockObject)
            {
                // For an unknown action, or one registered with a different TEventArgs, the type
                // test fails and the else branch runs.
                this.handlers.TryGetValue(action, out var ieHandler);
                if (ieHandler is EventHandlerObject<TEventArgs> handler)
                {
                    if (this.IsQueuing)
                    {
                        // Remove queued handlers.
                        this.items.RemoveAll(i => i.Handler == handler);
                    }

                    // After disconnecting, the handler's further CallBack calls invoke its action
                    // directly instead of going through this mediator.
                    handler.DisconnectMediator();
                    this.handlers.Remove(handler.Action);
                }
                else
                {
                    // This object points at the mediator but is not registered. If it calls back
                    // while events are suspended, PostHandler throws InvalidOperationException.
                    handler = new EventHandlerObject<TEventArgs>(this, action);
                }

                return handler;
            }
        }

        /// <summary>
        /// Suspends events.
        /// </summary>
        /// <remarks>
        /// This method may be nested with multiple calls to SuspendEvents. However, for each call to the SuspendEvents method, there must be a 
        /// subsequent call to ResumeEvents.  Reentrancy against the methods, SuspendEvents and ResumeEvents is explicitly safe.
        /// </remarks>
        public void SuspendEvents()
        {
            lock (this.lockObject)
            {
                // There is no upper bound on the count. Every call needs a matching ResumeEvents
                // before events flow again.
                this.suspendCount++;
            }
        }

        /// <summary>Resumes events.</summary>
        /// <remarks>
        /// If the suspend count is zero, this is a no operation.  Once the last suspension is resumed, the ResumeEvents method
        /// performs all pending event callbacks.
        /// </remarks>
        public void ResumeEvents()
        {
            List<IEventItem> itemsToInvoke = null;

            lock (this.lockObject)
            {
                // Extra calls are ignored, so the count never goes below zero.
                if (this.suspendCount == 0)
                {
                    return;
                }

                this.suspendCount--;

                if (this.suspendCount <= 0)
                {
                    this.suspendCount = 0;

                    // The list is swapped under the lock and invoked outside it. Callbacks can
                    // then post, suspend or remove handlers without deadlocking. Events posted
                    // during the replay land in the new list or run immediately. Example: suspend
                    // twice, post three events, resume once, and the three stay queued; the second
                    // resume replays them in posting order.
                    itemsToInvoke = this.items;
                    
                    this.items = new List<IEventItem>();
                }
            }

            if (itemsToInvoke != null)
            {
                // Replay runs on the thread that makes the final ResumeEvents call. If a callback
                // throws, the loop ends, and later items are not invoked because the list is
                // already detached.
                itemsToInvoke.ForEach(x => x.Invoke(this));
            }
        }
        
        /// <summary>Clears the event queue.</summary>
        /// <remarks>Recommended to be used when IsQueuing is true.</remarks>
        public void ClearEvents()
        {
            lock (this.lockObject)
            {
                // Pending events are discarded without being invoked, and the suspend count is
                // left unchanged.
                this.items.Clear();
            }
        }

        /// <summary>Posts a call back event.</summary>
        /// <param name="handler">The event handler object.</param>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event argument.</param>
        /// <typeparam name="TEventArgs">The EventArgs type.</typeparam>
        /// <exception cref="InvalidOperationException">When an event is being queued, it must be in the collection of active handlers.</exception>
        internal void PostHandler<TEventArgs>(EventHandlerObject<TEventArgs> handler, object sender, TEventArgs eventArgs) where TEventArgs : EventArgs
        {
            lock (this.lockObject)
            {
                // A defunct handler may have been picked up by a thread queued on a suspended EventMediator.
                var defunctHandler = this.IsQueuing && !this.handlers.ContainsKey(handler.Action);
                // While queuing, only handlers still registered may enqueue an event.
                if (defunctHandler)
                {
                    throw new InvalidOperationException("A defunct EventHandlerObject tried to enqueue a new event callback!");
                }

                if (this.IsQueuing)
                {
                    this.items.Add(new EventItem<TEventArgs>(handler, sender, eventArgs));
                    return;
                }
            }

            // When not queuing, the handler is raised after the lock is released, on the posting
            // thread. This lets the callback re-enter the mediator.
            this.DoRaiseHandler(handler, sender, eventArgs);
        }

        /// <summary>Raises an event immediately.</summary>
        /// <param name="handler">The event handler object.</param>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event argument.</param>
        /// <typeparam name="TEventArgs">The EventArgs type.</typeparam>
        internal void RaiseHandler<TEventArgs>(EventHandlerObject<TEventArgs> handler, object sender, TEventArgs eventArgs) where TEventArgs : EventArgs
        {
            this.DoRaiseHandler(handler, sender, eventArgs);
        }

        /// <summary>Call back from the specified event handler object.</summary>
        /// <param name="handler">The event handler object.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        /// <typeparam name="TEventArgs">The EventArgs type.</typeparam>
        protected virtual void DoRaiseHandler<TEventArgs>(EventHandlerObject<TEventArgs> handler, object sender, TEventArgs eventArgs) where TEventArgs : EventArgs
        {
            handler.DoAction(sender, eventArgs);
        }

        /// <summary>
        /// Releases the handlers and the queued events.
        /// </summary>
        /// <param name="disposing">The disposing flag.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path releases anything. No finalizer is declared.
            if (disposing)
            {
                lock (this.lockObject)
                {
                    // Disposing each handler disconnects it from this mediator and clears its
                    // action.
                    foreach (var disposable in this.handlers.Values.OfType<IDisposable>())
                    {
                        disposable.Dispose();
                    }

                    this.items.Clear();
                    this.handlers.Clear();
                }
            }
        }
    }
}
