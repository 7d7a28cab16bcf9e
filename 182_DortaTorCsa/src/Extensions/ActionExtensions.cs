using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DortaTor.Csa.Extensions
{
    /// <summary>
    /// Provides extension methods for working with Actions.
    /// </summary>
    public static class ActionExtensions
    {
        /// <summary>
        /// Informs the calling thread to wait until all the provided Actions are completed.
        /// </summary>
        /// <param name="actions">Collection of Action to ensure are run before exiting</param>        
        public static void RunAllActionsAsTaskAsync(this Action[] actions)
        {
            // Blocks the caller until every action has finished on the thread pool; despite the
            // name, it returns nothing awaitable.
            Task.WaitAll(actions.Select(Task.Run).ToArray());
        }

        /// <summary>
        /// Informs the calling thread to wait until all the provided Actions are completed.
        /// </summary>
        /// <param name="actions">Collection of Action to ensure are run before exiting</param>
        public static void RunAllActionsAsTaskAsync(this IEnumerable<Action> actions)
        {
            Task.WaitAll(actions.Select(Task.Run).ToArray());
        }

        /// <summary>
        /// Evaluates all Actions in this collection in parallel.
        /// </summary>
        /// <param name="actions">This array of actions.</param>
        public static void RunAllActionsParallel(this IEnumerable<Action> actions)
        {
            // Blocks until all actions complete; exceptions arrive together as an
            // AggregateException.
            Parallel.Invoke(actions.ToArray());
        }

        /// <summary>
        /// Evaluates all Actions in this array in parallel.
        /// </summary>
        /// <param name="actions">actions to parallelize</param>
        public static void RunAllActionsParallel(this Action[] actions)
        {
            Parallel.Invoke(actions);
        }
    }
}
