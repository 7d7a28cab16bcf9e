namespace DortaTor.Csa.Events
{
    using System;
    using System.Reflection;

    /// <summary>
    /// The events extensions class.
    /// </summary>
    public static class EventsExtensions
    {
        /// <summary>
        /// The remove event handlers method for the instance.
        /// </summary>
        /// <param name="instance">The instance which contains the event handlers.</param>
        public static void RemoveEventHandlers(this object instance)
        {
            Type thisType = instance.GetType();
            foreach (var field in thisType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                // Relies on field-like events storing their delegate in a private field named
                // after the event. Events with custom add and remove accessors are skipped.
                // GetFields on the runtime type does not return private fields declared in base
                // classes, so their events are skipped too.
                var eventName = field.Name;
                var eventInfo = thisType.GetEvent(eventName);
                if (eventInfo != null)
                {
                    var eventFieldValue = field.GetValue(instance) as MulticastDelegate;
                    if (eventFieldValue != null)
                    {
                        // GetInvocationList returns a copy, so removing handlers while iterating
                        // is not affected.
                        foreach (var handler in eventFieldValue.GetInvocationList())
                        {
                            eventInfo.RemoveEventHandler(instance, handler);
                        }
                    }
                }
            }
        }
    }
}
