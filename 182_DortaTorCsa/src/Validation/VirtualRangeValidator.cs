using System;

using DortaTor.Csa.Numerics;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Validation
{
	/// <summary>
	/// A customized ValueValidator (range only) to suit the needs at Virtual Service of allowing
	/// the range of a ValueValidator be ignored
	/// </summary>
	/// <typeparam name="TData">The type for which to validate numerics.</typeparam>
	public class VirtualRangeValidator<TData> : RangeValidator<TData>
		where TData : IComparable<TData>
	{
		#region Constructors
		public VirtualRangeValidator(TData min, TData max, TData increment) :					
			this(min, max, increment, Prefixes.None, Units.None) { }
		public VirtualRangeValidator(TData min, TData max, TData increment, Prefixes prefix, Units units) :
			this(min, max, increment, prefix, units, false) { }

		/// <summary>
		/// Constructor
		/// </summary>		
		/// <param name="min">The minimum allowable value.</param>				
		/// <param name="max">The maximum allowable value</param>			
		/// <param name="increment">The numeric increment.</param>
		/// <param name="prefix">The prefix for the units.</param>
		/// <param name="units">The SI units.</param>
		/// <param name="ignoreNan">Flag indicating whether to ignore NaN values when validating.</param>
		public VirtualRangeValidator(TData min, TData max, TData increment, Prefixes prefix, Units units, bool ignoreNan) :
			base(min, max, increment, prefix, units, ignoreNan)
		{
			// Validate input parameters
			ExceptionHelpers.AssertParameterNotNull(min, "min");
			ExceptionHelpers.AssertParameterNotNull(max, "max");
			this.ValidateRange(min, max);
		}

		/// <summary>
		/// Constructor
		/// </summary>		
		/// <param name="min">The minimum allowable value.</param>				
		/// <param name="max">The maximum allowable value</param>	
		[Obsolete("Please use a VirtualRangeValidator constructor that allows for passing in a valid increment.")]
		public VirtualRangeValidator(TData min, TData max) :
			this(min, max, default(TData), Prefixes.None, Units.None)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>		
		/// <param name="min">The minimum allowable value.</param>				
		/// <param name="max">The maximum allowable value</param>	
		/// <param name="prefix">The prefix for the units.</param>
		/// <param name="units">The SI units.</param>
		[Obsolete("Please use a VirtualRangeValidator constructor that allows for passing in a valid increment.")]
		public VirtualRangeValidator(TData min, TData max, Prefixes prefix, Units units) :
			this(min, max, default(TData), prefix, units)
		{ }
		#endregion

		/// <summary>
		/// Replaces both limits at run time; the pair is checked first, so a min above max throws
		/// and leaves the old range in place.
		/// </summary>
		public void SetRange(TData min, TData max)
		{
			this.ValidateRange(min, max);
			this.Min = min;
			this.Max = max;
			
		}

		//Overridden to prevent reset to max
		public override TData ApplyIncrement(TData toInc)
		{
			try
			{
				checked
				{
					dynamic incremented = (dynamic)toInc + Increment;
					// The sum goes through dynamic, so comparison uses TData's own operators; a
					// NaN result or one above Max is pinned to Max, so stepping never leaves the
					// range.
					if (incremented > Max || double.NaN.Equals(incremented))
					{
						return Max;
					}
					// Byte addition yields an int, so the result is narrowed back to byte before
					// the cast to TData.
					return (TData)(typeof(TData) == typeof(byte) ? (byte)incremented : incremented);
				}
			}
			catch (OverflowException)
			{
				// A checked sum that overflows TData (e.g. byte 250 + 10) is treated as passing
				// Max and clamps to it.
				return Max;
			}
		}
		//Overridden to prevent reset to Min
		public override TData ApplyDecrement(TData toDec)
		{
			try
			{
				checked
				{
					dynamic decremented = (dynamic)toDec - Increment;
					// Mirrors ApplyIncrement: a NaN result or one below Min is pinned to Min
					// instead of wrapping.
					if (decremented < Min || double.NaN.Equals(decremented))
					{
						return Min;
					}
					return (TData)(typeof(TData) == typeof(byte) ? (byte)decremented : decremented);
				}
			}
			catch (OverflowException)
			{
				// Underflow in the checked subtraction, e.g. byte 3 - 5, clamps to Min.
				return Min;
			}
		}
		
		private void ValidateRange(TData min, TData max)
		{
			// Equal limits are allowed, giving a range of one value.
			if (min.CompareTo(max) > 0)
			{
				throw new ArgumentOutOfRangeException("max", max, "Maximum value must be greater than or equal to minimum value.");
			}
		}
	}
}
