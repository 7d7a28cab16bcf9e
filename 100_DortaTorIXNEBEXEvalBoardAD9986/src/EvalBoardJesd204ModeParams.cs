/*
 * Holds the link parameters for one JESD204 mode: the mode number, the M, L, S, F, K, HD, N and Np
 * values, the protocol, and the dual-link and complex flags. Two delegate members are meant to
 * hold the static helpers at the bottom of the class, so each mode can carry its own rule for DAC
 * count and real/complex selection. ToString and Description both render the mode as "NN: Desc".
 */
using System;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    using Enumerations;
    using HsxEvalPack.Jesd204Lib;
    public class EvalBoardJesd204ModeParams
	{
        public EvalBoardJesd204ModeParams(int id)
		{
            Id = id;
		}

        public int Id { get; private set; }
        public uint Mode { get; set; }
        public uint M { get; set; }
        public uint L
        {
            get;
            set;
        }

        public uint S
        {
			get;
			set;
        }

        public uint F
        {
            get;
            set;
        }

        public uint K
        {
            get;
            set;
        }

        public bool HD
        {
            get;
            set;
        }

        public uint N
        {
            get;
            set;
        }

        public uint Np
        {
            get;
            set;
        }

        public Jesd204ProtocolEnum DataProtocol
        {
            get;
            set;
        }

        public bool IsDualLink
        {
            get;
            set;
        }

        public bool IsComplex
		{
            get;
            set;
		}

        /// <summary>
        /// Delegate slot whose signature matches GetComplexRealVM, GetComplexRealVMAlwaysComplex
        /// and GetComplexRealVMAlwaysReal, so any of the three can be assigned.
        /// </summary>
        public Func<bool, bool, ComplexRealVM> CalcComplexRealVM
		{
			get;
			set;
		}
        		
        public SingleDualLink DualLinkSelections
		{
			get;
			set;
		}

		/// <summary>
		/// A public field, not a property, matching the signature of
		/// NumDacsBasedOnSingleOrDualLinkAndRealOrComplex.
		/// </summary>
		public Func<bool, bool, int, int> CalcNumDacs;

		public string Desc
		{
			get;
			set;
		}

		public override string ToString()
		{
			// "d02" pads Mode to at least two digits: Mode 3 with Desc "x" gives "03: x".
			return Mode.ToString("d02") + ": " + Desc;
		}

        public string Description
		{
            get
            {
                return ToString();
            }

		}

        /// <summary>
        /// Examples with m = 4: dual real gives 8, dual complex gives 2, single real gives 4,
        /// single complex gives 1. With complex selected, m is ignored.
        /// </summary>
        public static int NumDacsBasedOnSingleOrDualLinkAndRealOrComplex(bool isDualLinkSelected, bool isComplexSelected, int m)
		{
            int numDacs = 0;
            if (isDualLinkSelected)
            {
                numDacs = isComplexSelected ? 2 : m * 2;
            }
            else
            {
                numDacs = isComplexSelected ? 1 : m;
            }
            return numDacs;
		}

        /// <summary>
        /// Both arguments are ignored, and Enable false keeps the selection fixed.
        /// </summary>
        public static ComplexRealVM GetComplexRealVMAlwaysComplex(bool isDualLinkSelected, bool isComplexSelected)
        {
            return new ComplexRealVM
            {
                Enable = false,
                RCSelect = ComplexReal.COMPLEX,
            };
        }

        public static ComplexRealVM GetComplexRealVMAlwaysReal(bool isDualLinkSelected, bool isComplexSelected)
        {
            return new ComplexRealVM
            {
                Enable = false,
                RCSelect = ComplexReal.REAL,
            };
        }
		public static ComplexRealVM GetComplexRealVM(bool isDualLinkSelected, bool isComplexSelected)
		{
            // Enable is off for dual link. RCSelect is the enum cast of 1 when dual link or
            // complex is selected, and of 0 otherwise.
            return new ComplexRealVM
            {
                Enable = !isDualLinkSelected,
                RCSelect = (ComplexReal)(isDualLinkSelected ? 1 : isComplexSelected ? 1 : 0),
            };
		}
	}
}
