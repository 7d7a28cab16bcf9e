using DortaTor.Csa.Objects;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Represents a collection of <see cref="Wizard"/> objects.
    /// </summary>
    public interface IWizardCollection : IEnumerable<Wizard>
    {
        /// <summary>
        /// Gets a <see cref="XElement"/> representation of this collection.
        /// </summary>
        XElement Element { get; }

        /// <summary>
        /// Initializes this collection.
        /// </summary>
        void Init(XElement wizardsElement);

        /// <summary>
        /// Initializes this collection.
        /// </summary>
        void Init(IObjectNode context, XElement wizardsElement);

        /// <summary>
        /// Initializes this collection.
        /// </summary>
        void Init(IEnumerable<Wizard> wizards);
    }
}
