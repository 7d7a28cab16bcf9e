/*
 * Wraps a sequence so that every enumerator it hands out forwards Current and MoveNext to a fresh
 * enumerator of the wrapped sequence, and on Reset runs a caller-supplied action as well. Each
 * GetEnumerator call builds a new inner enumerator, but all of them share the same action.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DortaTor.Csa
{
    internal class ActionResetEnumerable<T> : IEnumerable<T>
    {
        private Action resetAction;
        private IEnumerable<T> wrappedEnumerable;

        public ActionResetEnumerable(IEnumerable<T> wrapped, Action resetAction)
        {
            this.wrappedEnumerable = wrapped;
            this.resetAction = resetAction;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new ActionResetEnumerator<T>(this.wrappedEnumerable.GetEnumerator(), this.resetAction);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private class ActionResetEnumerator<T2> : IEnumerator<T2>
        {
            private Action resetAction;
            private IEnumerator<T2> wrappedEnumerator;

            public ActionResetEnumerator(IEnumerator<T2> wrapped, Action resetAction)
            {
                this.wrappedEnumerator = wrapped;
                this.resetAction = resetAction;
            }

            public T2 Current
            {
                get { return this.wrappedEnumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public void Dispose()
            {
                this.resetAction = null;
                if (this.wrappedEnumerator != null)
                {
                    this.wrappedEnumerator.Dispose();
                }
            }

            public bool MoveNext()
            {
                return this.wrappedEnumerator.MoveNext();
            }

            public void Reset()
            {
                // The inner enumerator is rewound before the action runs, so the action sees the
                // sequence already reset. If the inner Reset throws, the action never runs;
                // compiler-generated iterators throw NotSupportedException here.
                this.wrappedEnumerator.Reset();
                this.resetAction.Invoke();
            }
        }
    }
}
