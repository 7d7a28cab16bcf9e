namespace DortaTor.Csa.Evaluation.Data.Analysis.Exceptions
{
    using System;
    using System.Collections.Generic;
    using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
    using DortaTor.Csa.Exceptions;

    /// <summary>
    /// Provides arguments to the exception raised during analysis.
    /// </summary>
    [Serializable]
    public class AnalysisExceptionArgs : ExceptionArgs
    {
        /// <summary>
        /// The detail lookup for all known analysis error codes.
        /// </summary>
        private static readonly Dictionary<AnalysisError, string> DetailLookup = new Dictionary<AnalysisError, string>()
        {
            { AnalysisError.DataSetNotFound, "The specified dataset could not be resolved and may not exist." },
            { AnalysisError.AlreadyInProgress, "The analysis is already in progress, you must wait for the first analysis to complete." },
            { AnalysisError.NotStarted, "The analysis has not been started or has previously completed, it may not be stopped or waited on until it is started." },
            { AnalysisError.Failed, "The analysis failed, inspect the inner exception for greater detail." },
            { AnalysisError.Incomplete, "One or more of the analysis subtasks have failed, but some where successful." },            
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisExceptionArgs"/> class.
        /// </summary>
        /// <param name="error">The analysis error.</param>
        public AnalysisExceptionArgs(AnalysisError error)
        {
            this.Error = error;
        }

        /// <summary>
        /// Gets the associated analysis error code associated with this exception.
        /// </summary>
        public AnalysisError Error { get; }

        /// <summary>
        /// Gets the details of this exception.
        /// </summary>
        public override string Details
        {
            // Looks up text per error code, so adding an AnalysisError value needs no change here
            // to avoid failure.
            get
            {
                string details;
                if (!DetailLookup.TryGetValue(this.Error, out details))
                {
                    // Includes the enum value so an unmapped code is still identifiable in logs.
                    details = $"Unrecognized error {this.Error} in analysis occurred";
                }

                return details;
            }
        }
    }
}
