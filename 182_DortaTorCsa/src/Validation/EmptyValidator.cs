using System.Collections.Generic;

namespace DortaTor.Csa.Validation
{
    /// <inheritdoc cref="Validation.IValidator{T}" />
    /// <summary>
    /// This is an placeholder evaluator used mostly for basic formatting, it doesn't actually do any validation.
    /// Not meant to be used as a actual validation but as a placeholder for formatting
    /// </summary>
    /// <typeparam name="TData">Generic type </typeparam>
    public class EmptyValidator<TData> : IValidator<TData>
    {
        #region Public Access
        /// <inheritdoc />
        /// <summary>
        /// The evaluator type
        /// </summary>
        public ValidatorType Type => ValidatorType.None;

        /// <inheritdoc />
        /// <summary>
        /// Gets a collection of Widgets appropriate for the given type.
        /// </summary>
        public virtual IEnumerable<UI.Widgets> CompatibleWidgets => ValidatorWidgets.SupportingWidgets(typeof(TData));

        /// <inheritdoc />
        /// <summary>
        /// Creates a ViewModel for the given evaluator
        /// </summary>
        /// <returns>ViewModel</returns>
        public ViewModels.ValidationViewModel CreateValidationViewModel() =>
            new ViewModels.ValidationViewModel(this);

        /// <inheritdoc />
        /// <summary>
        /// As this is an empty evaluator, this method does nothing
        /// </summary>
        public ValidationResult Validate(TData data) => ValidationResult.Success;
        #endregion
    }
}
