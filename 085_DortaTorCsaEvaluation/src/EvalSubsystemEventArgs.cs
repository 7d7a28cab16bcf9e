using System;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Provides data for the events of an <see cref="EvalSubsystem"/> implementation.
    /// </summary>
    public class EvalSubsystemEventArgs : EventArgs
    {
        private EvalSubsystem subsystem;

        /// <summary>
        /// The subsystem is kept as passed and cannot be replaced afterwards.
        /// </summary>
        public EvalSubsystemEventArgs(EvalSubsystem subsystem)
        {
            this.subsystem = subsystem;
        }

        public EvalSubsystem Subsystem => subsystem;
    }
}
