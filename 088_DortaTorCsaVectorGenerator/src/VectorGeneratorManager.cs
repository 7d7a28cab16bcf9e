using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.VectorGenerator.Interfaces;
using System;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// Manages the current vector generator system of the evaluation system.
    /// </summary>
    /// <remarks>
    /// The vector generator system is attached to and detached from the object store through this manager.
    /// </remarks>
    public class VectorGeneratorManager : IVectorGeneratorManager
    {
        private IVectorGeneratorSystem vectorGenerator;
        private ObjectStore objectStore;

        /// <summary>
        /// Constructor.
        /// </summary>
        public VectorGeneratorManager(ObjectStore objectStore)
        {
            ExceptionHelpers.AssertParameterNotNull(objectStore, nameof(objectStore));
            this.objectStore = objectStore;
        }

        /// <summary>
        /// Event raised when the VectorGenerator property has changed.
        /// </summary>
        public event EventHandler VectorGeneratorChanged;

        /// <summary>
        /// The current vector generator system
        /// </summary>
        public IVectorGeneratorSystem VectorGenerator
        {
            get { return vectorGenerator; }
            set
            {
                // Assigning the current instance again does nothing and raises no event.
                if (vectorGenerator != value)
                {
                    if (vectorGenerator != null)
                    {
                        // The old generator leaves the object store before the new one is added,
                        // so the store never holds both.
                        objectStore.RemoveFromChildren(vectorGenerator);
                    }
                    vectorGenerator = value;
                    if (vectorGenerator != null)
                    {
                        objectStore.AddAsChild(vectorGenerator);
                    }
                    // Raised for every change, including setting null.
                    OnVectorGeneratorChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Test whether vector generator is available
        /// </summary>
        public bool HasVectorGenerator => vectorGenerator != null;

        private void OnVectorGeneratorChanged(EventArgs e)
        {
            // Raised with this manager as sender.
            e.Raise(this, ref VectorGeneratorChanged);
        }
    }
}
