using System;
using DortaTor.Csa.Evaluation.Capture.Interfaces;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// Common implemenattion of <see cref="IDataCaptureControllerFactory"/>
    /// that takes the full name of a data capture controller type and the
    /// constructor arguments.
    /// </summary>
    /// <typeparam name="TCont">
    /// Controller type.  Must derive from <see cref="IDataCaptureController"/>.
    /// </typeparam>
    public class DataCaptureControllerFactory<TCont> : IDataCaptureControllerFactory
        where TCont : IDataCaptureController
    {
        private readonly object[] args;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCaptureControllerFactory{TCont}"/> class.
        /// </summary>
        /// <param name="args">
        /// The arguments to supply to the initializer of
        /// type <typeparamref name="TCont"/>.
        /// </param>
        public DataCaptureControllerFactory(params object[] args)
        {
            // These arguments are kept and reused for every Create call, so each created
            // controller receives the same argument objects.
            this.args = args;
        }

        /// <summary>
        /// Creates an instance of type <typeparamref name="TCont"/>.
        /// </summary>
        /// <returns>The instance</returns>
        public IDataCaptureController Create()
        {
            // Activator picks a constructor that matches these arguments at run time. A mismatch
            // fails only when Create is called.
            return (TCont)Activator.CreateInstance(typeof(TCont), args);
        }
    }
}
