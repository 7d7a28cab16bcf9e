using System;
using DortaTor.Csa.Evaluation;

namespace DortaTor.Csa.App
{
    /// <summary>
    /// Holds the evaluation system of the open session for the application (one instance, registered by the
    /// session installer under both its class and <see cref="IEvalSystemManager"/>).
    /// </summary>
    public sealed class EvalSystemManager : IEvalSystemManager
    {
        private EvalSystem system;

        public event EventHandler SystemChanged;

        /// <summary>
        /// Setting another system raises <see cref="SystemChanged"/>.
        /// </summary>
        public EvalSystem System
        {
            get => this.system;
            set
            {
                if (ReferenceEquals(this.system, value))
                {
                    return;
                }

                this.system = value;
                EventArgs.Empty.Raise(this, ref this.SystemChanged);
            }
        }

        public bool HasSystem => this.system != null;
    }
}
