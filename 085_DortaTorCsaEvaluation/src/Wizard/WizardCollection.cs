/*
 * Holds an ordered list of wizards that one of the Init overloads fills and that add, remove and
 * clear calls change afterward. The XML overload deserializes the element into a loader list,
 * using one serializer shared by all instances, then appends wizard groups in a fixed order. The
 * enumeration overload adds the given wizards directly. Both Init overloads throw when the list
 * already has entries, and Dispose empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Wizard.Extensions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Serializable wizard collection.
    /// </summary>
    public class WizardCollection : IModifiableWizardCollection
    {
        private readonly List<Wizard> wizards = new List<Wizard>();
        /// <summary>
        /// Static and created on first XML Init, so every instance reuses one serializer for the
        /// loader list type.
        /// </summary>
        private static System.Xml.Serialization.XmlSerializer serializer;

        /// <inheritdoc />
        public XElement Element { get; private set; }

        /// <inheritdoc />
        public IEnumerator<Wizard> GetEnumerator()
        {
            return this.wizards.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.wizards.GetEnumerator();
        }

        /// <inheritdoc />
        public void Init(IObjectNode context, XElement wizardsElement)
        {
            wizardsElement.AssertParameterNotNull(nameof(wizardsElement));

            // The guard checks contents, not a flag, so a collection whose earlier Init added no
            // wizards can be initialized again.
            if (this.Any())
            {
                throw new InvalidOperationException("The wizard collection was already initialized!");
            }

            // Kept before deserializing, so Element holds the source element even if the list
            // turns out empty.
            this.Element = wizardsElement;

            if (serializer == null)
            {
                serializer = new System.Xml.Serialization.XmlSerializer(typeof(Loader.WizardList));
            }

            // The "as" cast yields null for any other result type, and the null check below then
            // adds nothing.
            var list = serializer.Deserialize(wizardsElement.CreateReader()) as Loader.WizardList;

            if (list?.Items != null)
            {
                // Wizard groups go in this order: general wizards, device-defined wizards (only
                // when a context is given), results, analysis settings, then customized wizards.
                this.wizards.AddRange(list.Materialize());

                if (context != null)
                {
                    // materialize and add device defined wizards
                    this.wizards.AddRange(this.Materialize(list.Items, context.Children.OfType<IWizardDefinedNode>()));
                }

                this.wizards.AddRange(this.MaterializeResultsWizards(list.Items, list.ItemsElementName));
                this.wizards.AddRange(this.MaterializeAnalysisSettingsWizards(list.Items, list.ItemsElementName));
                this.wizards.AddRange(this.MaterializeCustomizedWizards(list.Items));
            }
        }

        /// <inheritdoc />
        public void Init(XElement wizardsElement)
        {
            this.Init(null, wizardsElement);
        }

        /// <inheritdoc />
        public void Init(IEnumerable<Wizard> wizards)
        {
            wizards.AssertParameterNotNull(nameof(wizards));

            if (this.wizards.Any())
            {
                throw new InvalidOperationException("The wizard collection was already initialized!");
            }

            this.wizards.AddRange(wizards);
        }

        /// <inheritdoc />
        public void AddWizard(Wizard wizard)
        {
            wizard.AssertParameterNotNull(nameof(wizard));

            this.wizards.Add(wizard);
        }

        /// <inheritdoc />
        public void RemoveWizard(string wizardUniqueId)
        {
            // Drops every wizard whose id matches by ordinal comparison; no match leaves the list
            // unchanged.
            this.wizards.RemoveAll(wiz => wiz.Id.EqualsOrdinal(wizardUniqueId));
        }

        /// <inheritdoc />
        public void AddWizards(IEnumerable<Wizard> wizardsToAdd)
        {
            wizardsToAdd.AssertParameterNotNull(nameof(wizardsToAdd));

            // No duplicate check: a wizard added twice is enumerated twice.
            this.wizards.AddRange(wizardsToAdd);
        }

        /// <inheritdoc />
        public void ClearWizards()
        {
            this.wizards.Clear();
        }

        /// <summary>
        /// Implements the IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            this.wizards.Clear();
        }
    }
}
