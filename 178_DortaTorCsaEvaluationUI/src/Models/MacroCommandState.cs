using System;
using DortaTor.Csa.Evaluation.CodeGeneration;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Scripting;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// Enum describing the state of an macro command.
    /// </summary>
    public enum MacroCommandState
    {
        /// <summary>
        /// Represents the idle state.
        /// </summary>
        Idle,

        /// <summary>
        /// Represents the running state.
        /// </summary>
        Running,

        /// <summary>
        /// Represents the state where the last run was fine.
        /// </summary>
        RanWithSuccess,

        /// <summary>
        /// Represents the state where the last run failed.
        /// </summary>
        RanWithError
    }
}
