/*
 * Carries the settings of one numbered mode, plus delegates that turn link and data choices into a
 * DAC count and a complex/real selector state. The static helpers below match those delegate
 * signatures, so a mode can point at whichever rule fits it. ToString and Description render the
 * mode as a two-digit number and its text.
 */
using System;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
	public enum ComplexReal
	{
		REAL,
		COMPLEX,
		BOTH
	}

	public enum SingleDualLink
	{
		SINGLE,
		DUAL,
		BOTH
	}

	public class EvalBoardJesd204ModeParams
	{
		public EvalBoardJesd204ModeParams(int id)
		{
			this.Id = id;
		}

		public int Id { get; private set; }

		public int Mode { get; set; }

		public int M { get; set; }

		public int L { get; set; }

		public int S { get; set; }

		public int F { get; set; }

		public int K { get; set; }

		public bool HD { get; set; }

		public int N { get; set; }

		public int Np { get; set; }

		public bool IsDualLink { get; set; }

		public bool IsComplex { get; set; }

		public int NumDacs { get; set; }

		/// <summary>
		/// Matches the signature of NumDacsBasedOnSingleOrDualLinkAndRealOrComplex.
		/// </summary>
		public Func<bool, bool, int, int> CalcNumDacs { get; set; }

		/// <summary>
		/// Matches the signature of the three GetComplexRealVM helpers below.
		/// </summary>
		public Func<bool, bool, ComplexRealVM> CalcComplexRealVM { get; set; }
		
		public SingleDualLink DualLinkSelections { get; set; }

		public string Desc { get; set; }
		
		public string Description { get { return this.ToString(); } }

		/// <summary>
		/// Complex data ignores m and gives 1, or 2 on dual link. Real data gives m, doubled on
		/// dual link: dual, real, m=4 gives 8.
		/// </summary>
		static public int NumDacsBasedOnSingleOrDualLinkAndRealOrComplex(bool isDualLinkSelected, bool isComplexSelected, int m)
		{
			int retVal = 0;

			if (isDualLinkSelected)
			{
				if (isComplexSelected)
				{
					retVal = 2;
				}
				else
				{
					retVal = m * 2;
				}
			}
			else
			{
				if (isComplexSelected)
				{
					retVal = 1;
				}
				else
				{
					retVal = m;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Both arguments are ignored; the selector is locked to COMPLEX.
		/// </summary>
		static public ComplexRealVM GetComplexRealVMAlwaysComplex(bool isDualLinkSelected, bool isComplexSelected)
		{
			return new ComplexRealVM { Enable = false, RCSelect = ComplexReal.COMPLEX };
		}

		static public ComplexRealVM GetComplexRealVMAlwaysReal(bool isDualLinkSelected, bool isComplexSelected)
		{
			return new ComplexRealVM { Enable = false, RCSelect = ComplexReal.REAL };
		}

		static public ComplexRealVM GetComplexRealVM(bool isDualLinkSelected, bool isComplexSelected)
		{
			// The cast relies on REAL being 0 and COMPLEX 1. Dual link gives COMPLEX with the
			// selector disabled. Single link enables it and follows isComplexSelected.
			return new ComplexRealVM { Enable = !isDualLinkSelected, RCSelect = (ComplexReal)((isDualLinkSelected) ? 1 : ((isComplexSelected) ? 1 : 0)) };
		}

		public override string ToString()
		{
			// "d02" pads to two digits: Mode 3 with Desc "x" gives "03: x".
			return this.Mode.ToString("d02") + ": " + this.Desc;
		}
	}
}
