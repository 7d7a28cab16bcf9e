/*
 * Exposes a RangeValidator's bounds, step, prefix and units as read-only view-model properties.
 * Each getter reads the validator on every call, so later changes to the validator's range show
 * through here.
 */
using System;

using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Validation.ViewModels
{		
    public class RangeValidationViewModel<TData> : ValidationViewModel 
		where TData : IComparable<TData>
    {
		private readonly RangeValidator<TData> validator;
		public RangeValidationViewModel(RangeValidator<TData> validator) : base(validator)
		{
			this.validator = validator;
		}		
		public TData ValueMin { get { return validator.Min; } }
		public TData ValueMax { get { return validator.Max; } }
		public TData ValueIncrement { get { return validator.Increment; } }

		public override Prefixes ValuePrefix
		{ 
			get { return validator.Prefix; }
		}
		public override Units ValueUnits
		{
			get { return validator.Units; }
		}
    }    
}
