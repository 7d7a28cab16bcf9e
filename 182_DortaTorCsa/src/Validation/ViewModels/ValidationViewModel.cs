using System.Collections;
using System.Collections.Generic;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Validation.ViewModels
{
    /// <summary>
    /// Represents a bindable validator.
    /// </summary>
    public class ValidationViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationViewModel"/> class.
        /// </summary>
        /// <param name="validator">The validator.</param>
        public ValidationViewModel(IValidator validator)
        {
            // The validator must not be null; every member below reads it without checking.
            validator.AssertParameterNotNull("validator");
            this.Validator = validator;
        }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        public IValidator Validator { get; private set; }

        #region CompatibleWidgets (IEnumerable<Widgets> read-only)

        /// <summary>
        /// Gets the compatible widgets.
        /// </summary>
        public IEnumerable<Widgets> CompatibleWidgets
        {
            // This is read live from the validator on each access, and no change notice is raised
            // for it.
            get { return this.Validator.CompatibleWidgets; }
        }

        #endregion

        /// <summary>
        /// Gets any available value prefixes.
        /// </summary>
        public virtual Prefixes ValuePrefix
        {
            // The base class has no prefix, units or choices; subclasses override these to give
            // the value a form.
            get { return Prefixes.None; }
        }

        /// <summary>
        /// Gets any available value units.
        /// </summary>
        public virtual Units ValueUnits
        {
            get { return Units.None; }
        }

        /// <summary>
        /// Gets the collection of possible options for the value being validated.  Will return
        /// null if the value could be treated as free-form.
        /// </summary>
        public virtual IEnumerable ValueChoices
        {
            // Null means free-form input, which is different from an empty list of allowed values.
            get { return null; }
        }
    }
}
