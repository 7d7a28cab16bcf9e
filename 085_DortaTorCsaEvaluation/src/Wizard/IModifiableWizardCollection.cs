using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Represents an in-memory collection of <see cref="Wizard"/> objects.
    /// </summary>
    public interface IModifiableWizardCollection : IWizardCollection
    {
        /// <summary>
        /// Adds one <see cref="Wizard"/> to this collection.
        /// </summary>
        void AddWizard(Wizard wizard);

        /// <summary>
        /// Removes one <see cref="Wizard"/> from this collection.
        /// </summary>
        void RemoveWizard(string wizardUniqueId);

        /// <summary>
        /// Adds multiple <see cref="Wizard"/> objects to this collection.
        /// </summary>
        void AddWizards(IEnumerable<Wizard> wizards);

        /// <summary>
        /// Clears all <see cref="Wizard"/> objects.
        /// </summary>
        void ClearWizards();
    }
}
