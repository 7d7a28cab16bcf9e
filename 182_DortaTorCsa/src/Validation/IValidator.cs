using System;
using System.Collections.Generic;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation.ViewModels;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validators are quite similar to widgets in that can be constructed to apply to many 
    /// widgets.
    /// Generally, a Validator will need one or more 'sub-range' constructs that are compatible with
    /// the widgets it will support.
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// Type tells which validator interface to cast to, such as Range for IRangeValidator.
        /// </summary>
        ValidatorType Type { get; }

        /// <summary>
        /// Widgets this validator may be attached to.
        /// </summary>
        IEnumerable<Widgets> CompatibleWidgets { get; }

        ValidationViewModel CreateValidationViewModel();
    }


    /// <summary>
    /// The typed form; Validate can return a coerced value to use in place of the input.
    /// </summary>
    public interface IValidator<TData> : IValidator
    {
        /// <summary>
        /// Takes the data to validate and returns whether the data were valid or may contain a coerced value
        /// to be used in place of the input value.
        /// </summary>
        /// <param name="data">A tuple with the value, validation parameters, and input units (if applicable) of the 
        /// user inputted value.</param>
        ValidationResult Validate(TData data);
    }
}
