using DortaTor.Vector.Scripting.Python.Fenvira2p6;
using System.Collections.Generic;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// This object keeps track of all the Python interpreters that are created.
    /// </summary>
    public static class PythonManager
    {
        /// <summary>
        /// Initializes the Interpretters list.
        /// </summary>
        static PythonManager()
        {
            // PythonInterpreter classes are statically added here.
            Interpreters = new List<PythonInterpreter>();
            // A failing interpreter constructor leaves the list empty instead of breaking the type
            // initializer.
            try
            {
                PythonInterpreter interp = new FenviraInterpreter2p6();
                Interpreters.Add(interp);
            }
            catch (PyException)
            {
            }
        }

        /// <summary>
        /// Returns the active Interpreters list.
        /// </summary>
        public static List<PythonInterpreter> Interpreters { get; private set; }
    }
}
