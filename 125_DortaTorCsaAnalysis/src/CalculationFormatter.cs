/*
 * Turns a boxed PowerCalculationMode into a display label. GetFormat returns this object when an
 * ICustomFormatter is requested, which is how String.Format reaches Format.
 */
using System;
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Analysis
{
	public class CalculationFormatter : System.ICustomFormatter, System.IFormatProvider
	{
		#region ICustomFormatter Members

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (arg == null)
				throw new ArgumentNullException("arg");

			try
			{
				// The format string and provider are ignored; a boxed value of another type fails
				// unboxing and is rethrown as ArgumentException.
				PowerCalculationMode calcType = (PowerCalculationMode)arg;
				switch (calcType)
				{
					case PowerCalculationMode.Custom:
						return "Custom";
					case PowerCalculationMode.Harmonic:
						return "Harmonic";
					case PowerCalculationMode.Noise:
						return "Noise";
					case PowerCalculationMode.Reference:
						return "Reference";
					case PowerCalculationMode.Remove:
						return "Remove";
					case PowerCalculationMode.SpurExclude:
						return "Spur, Exclude";
					case PowerCalculationMode.SpurInclude:
						return "Spur, Include";
				}
				// Members that have no case above fall back to the enum name.
				return calcType.ToString();
			}
			catch (InvalidCastException)
			{
				throw new ArgumentException("Object to format must be a FrequencyBand.Calculation enumeration.", "arg");
			}
		}

		#endregion

		#region IFormatProvider Members

		public object GetFormat(Type formatType)
		{
			if (formatType.Equals(typeof(ICustomFormatter)))
			{
				return this;
			}
			return null;
		}
		#endregion
	}
}
