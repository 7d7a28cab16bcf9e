using System;
using System.Windows;
using System.Windows.Threading;

namespace DortaTor.Csa.Utilities
{
    /// <summary>
    /// Static class with some useful Dispatcher methods.
    /// </summary>
    public static class DispatcherUtility
    {
        private static readonly bool HasWpf = Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false) != null;

        /// <summary>
        /// Gets the dispatcher of the running WPF application, or null outside one. Where WPF is not installed
        /// (under Mono) PresentationFramework is never loaded.
        /// </summary>
        public static Dispatcher ApplicationDispatcher => HasWpf ? GetApplicationDispatcher() : null;

        /// <summary>
        /// Invokes a Delegate asynchronously without blocking the calling thread.
        /// </summary>
        /// <param name="methodToInvoke"> A delegate to a method with a void return type, that should be dispatched.</param>
        /// <param name="args">Must match the type defined by method.</param>
        /// <returns> A DispatcherOperation object assigned to this invocation, which can be used to interact with the
        /// priority and status of the invocation while it is still queued. </returns>
        public static DispatcherOperation BeginInvoke(Delegate methodToInvoke, params object[] args)
        {
            // This uses the Dispatcher overload that takes the delegate and its arguments, which
            // queues at Normal priority.
            return GetDispatcher().BeginInvoke(
                methodToInvoke,
                args);
        }

        /// <summary>
        /// Invokes a Delegate asynchronously with the specified priority without blocking the calling thread.
        /// </summary>
        /// <param name="methodToInvoke"> A delegate to a method with a void return type, that should be dispatched.</param>
        /// <param name="dispatcherPriority"> The priority, relative to the other pending operations in the Dispatcher event queue,
        /// in which the method should be invoked.</param>
        /// <returns> A DispatcherOperation object assigned to this invocation, which can be used to interact with the
        /// priority and status of the invocation while it is still queued. </returns>
        public static DispatcherOperation BeginInvoke(Delegate methodToInvoke, DispatcherPriority dispatcherPriority)
        {
            // The delegate gets no arguments, so it must take no parameters.
            return GetDispatcher().BeginInvoke(
                dispatcherPriority,
                methodToInvoke);
        }

        /// <summary>
        /// Invokes a Delegate asynchronously with the specified priority with one parameter without blocking the calling thread.
        /// </summary>
        /// <param name="methodToInvoke"> A delegate to a method with a void return type, that should be dispatched.</param>
        /// <param name="dispatcherPriority"> The priority, relative to the other pending operations in the Dispatcher event queue,
        /// in which the method should be invoked.</param>
        /// <param name="arg">The argument to pass to method.</param>
        /// <returns> A DispatcherOperation object assigned to this invocation, which can be used to interact with the
        /// priority and status of the invocation while it is still queued. </returns>
        public static DispatcherOperation BeginInvoke(Delegate methodToInvoke, DispatcherPriority dispatcherPriority, object arg)
        {
            // Only one argument is passed, so the delegate must take exactly one parameter.
            return GetDispatcher().BeginInvoke(
                dispatcherPriority,
                methodToInvoke,
                arg);
        }

        /// <summary>
        /// Invokes a Delegate asynchronously with the specified priority without blocking the calling thread.
        /// </summary>
        /// <param name="methodToInvoke"> A delegate to a method with a void return type, that should be dispatched.</param>
        /// <param name="dispatcherPriority"> The priority, relative to the other pending operations in the Dispatcher event queue,
        /// in which the method should be invoked.</param>
        /// <param name="args">An array of objects that represents the arguments to pass to method.</param>
        /// <returns> A DispatcherOperation object assigned to this invocation, which can be used to interact with the
        /// priority and status of the invocation while it is still queued. </returns>
        public static DispatcherOperation BeginInvoke(Delegate methodToInvoke, DispatcherPriority dispatcherPriority, params object[] args)
        {
            // The argument order here is delegate, priority, args, which picks the params-array
            // overload of Dispatcher.BeginInvoke.
            return GetDispatcher().BeginInvoke(
                methodToInvoke,
                dispatcherPriority,
                args);
        }

        /// <summary>
        /// Invokes a Delegate asynchronously with the specified priority with one parameter without blocking the calling thread.
        /// </summary>
        /// <param name="methodToInvoke"> A delegate to a method with a void return type, that should be dispatched.</param>
        /// <param name="dispatcherPriority"> The priority, relative to the other pending operations in the Dispatcher event queue,
        /// in which the method should be invoked.</param>
        /// <param name="arg">The argument to pass to method.</param>
        /// <param name="args">An array of objects that represents the arguments to pass to method.</param>
        /// <returns> A DispatcherOperation object assigned to this invocation, which can be used to interact with the
        /// priority and status of the invocation while it is still queued. </returns>
        public static DispatcherOperation BeginInvoke(Delegate methodToInvoke, DispatcherPriority dispatcherPriority, object arg, params object[] args)
        {
            // The first argument travels on its own and the rest follow as an array. The delegate
            // needs one parameter for arg and then parameters matching args.
            return GetDispatcher().BeginInvoke(
                dispatcherPriority,
                methodToInvoke,
                arg,
                args);
        }

        private static Dispatcher GetDispatcher()
        {
            // Outside a WPF application, CurrentDispatcher returns or creates the dispatcher of
            // the calling thread. Work queued from a thread without a running dispatcher loop then
            // never runs.
            return ApplicationDispatcher ?? Dispatcher.CurrentDispatcher;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Dispatcher GetApplicationDispatcher() => Application.Current?.Dispatcher;
    }
}
