using System;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Provides data for the events of an <see cref="IEvalComponent"/> implementation.
    /// </summary>
    public class EvalComponentEventArgs : EventArgs
    {
        private IEvalComponent component;

        /// <summary>
        /// The component is kept as passed, null included, and cannot change afterwards.
        /// </summary>
        public EvalComponentEventArgs(IEvalComponent component)
        {
            this.component = component;
        }

        public IEvalComponent Component => component;
    }
}
