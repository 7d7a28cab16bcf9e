/*
 * Computes ADF4355 register words from a reference clock and a DAC rate. adf4355_cal_fPFD turns
 * the reference clock into fPFD. The 0x9 and 0xA builders derive their fields from fPFD, while
 * adf4355Reg0x0To0x2 chains the other helpers to split the output frequency divided by fPFD into
 * integer and fractional words. The helpers keep no state.
 */
using System;

namespace Board.AD9162
{
    static class ADF4355Extensions
    {

        /// <summary>
        /// Scales the DAC rate into one band: above 3400e6 it is unchanged, above 1700e6 it is
        /// doubled, and otherwise it is quadrupled. For example, 2000e6 gives 4000e6.
        /// </summary>
        public static UInt64 adf4355_cal_Fout(UInt64 fDAC)
        {
            if (fDAC > 3400e6)
                return fDAC;

            if (fDAC > 1700e6)
                return fDAC*2;
            
            return fDAC*4; 
            
        }

        public static UInt32 adf4355_cal_MOD2(decimal fPFD, decimal stepSize)
        {
            // BigInteger built from a decimal drops the fraction. With fPFD 30.72e6 and stepSize
            // 10000, the GCD is 10000 and MOD2 is 3072. With stepSize 1000 it would be 30720,
            // which is capped to 16383 so it fits the low 14 bits of results[2].
            int uiGCD = (int)System.Numerics.BigInteger.GreatestCommonDivisor(new System.Numerics.BigInteger(fPFD), new System.Numerics.BigInteger(stepSize));
            decimal dMod = fPFD / uiGCD;

            if (dMod > 16383)
                return 16383;
            else
                return Convert.ToUInt32(dMod);

        }

        public static UInt32 adf4355_cal_FRAC2(UInt32 mod2, UInt32 fraq1, decimal fraq0)
        {
            // Scales the part that FRAC1 truncated away by MOD2: with FRAC0 0.208333…, FRAC1
            // 3495253 and MOD2 3072 this gives round(0.3333×3072) = 1024.
            return Convert.ToUInt32(Math.Round((Math.Abs(fraq0*Convert.ToDecimal(Math.Pow(2,24)) - fraq1))*mod2));
        }
        public static UInt32 adf4355_cal_FRAC1(decimal frac0)
        {
            return Convert.ToUInt32(Math.Truncate(frac0 * 0x1000000));
        }
        public static decimal adf4355_cal_FRAC0(UInt64 adf4355_out_freq,decimal fPFD,UInt64 INTn)
        {
            return adf4355_out_freq / fPFD - INTn;
        }

        public static UInt32 adf4355_cal_INTn(UInt64 adf4355_out_freq, decimal fPDF)
        {
            return Convert.ToUInt32(Decimal.Floor(adf4355_out_freq/fPDF));
        }
        
        static readonly UInt32 ADF4355_REG0x9_AL = 0x1F;
        static readonly UInt32 ADF4355_REG0x9_SL = 0x1F;

        public static UInt32 adf4355_cal_TL(decimal fPFD)
        {
            // Only exactly -1 is rejected; zero and other negative values pass.
            if (fPFD == -1)
                throw new ArgumentOutOfRangeException("Invalid fPFD value!");
            // For fPFD 30.72e6: ceiling(50×30.72/31) = ceiling(49.55) = 50.
            return Convert.ToUInt32(Decimal.Ceiling(50 * (fPFD / 1e6m) / ADF4355_REG0x9_AL));

        }


        
      

        public static UInt32 adf4355_cal_VC(decimal fPFD)
        {
            if (fPFD == -1)
                 throw new ArgumentOutOfRangeException("Invalid fPFD value!");

            // For fPFD 30.72e6: floor(30.72/2.40) = 12.
            return Convert.ToUInt32((Decimal.Floor(fPFD/1e6m/2.40m)));
        }


        public static UInt32 adf4355_cal_AD(decimal fPFD)
        {
            if (fPFD == -1)
                throw new ArgumentOutOfRangeException("Invalid fPFD value!");

            // For fPFD 30.72e6: ceiling((307.2-2)/4) = ceiling(76.3) = 77.
            return Convert.ToUInt32(Decimal.Ceiling((10 * (fPFD / 1e6m) - 2) / 4));
        }

        public static decimal adf4355_cal_fPFD(decimal refClock_Hz)
        {
            if ((refClock_Hz < 10e6m) || (refClock_Hz > 250e6m))
                throw new ArgumentOutOfRangeException("Input reference clock is " + refClock_Hz.ToString() + ". Invalid referenc clock frequency!");

            // Below 30e6 the result doubles; above 60e6, 100e6 and 200e6 it is divided by 2, 4 or
            // 8. So 122.88e6 gives 30.72e6, and 25e6 gives 50e6.
            decimal RDIV2 = (refClock_Hz < 30e6m) ? 1m : 0m;
            decimal RDbl;

            if (refClock_Hz > 200e6m)
                RDbl = 8m;
            else if (refClock_Hz > 100e6m)
                RDbl = 4m;
            else if (refClock_Hz > 60e6m)
                RDbl = 2;
            else
                RDbl = 1m;

            return (refClock_Hz * ((1 + RDIV2) / (RDbl * 1)));

        }

        public static UInt32 adf4355Reg0xA(decimal fPFD)
        {
            UInt32 uiAD = adf4355_cal_AD(fPFD);

            // AD sits two bits up above a fixed base, so AD 77 gives 786432+308+3 = 786743.
            return 786432 + (uiAD * 4) + 3;
        }


        public static UInt32 adf4355Reg0x9(decimal fPFD)
        {
            UInt32 uiVc = adf4355_cal_VC(fPFD);
            UInt32 uiTl = adf4355_cal_TL(fPFD);
           
            // Packs VC at bit 20, TL at bit 10, and the two 0x1F constants at bits 5 and 0.
            return ((uiVc << 20) + (uiTl << 10) + (ADF4355_REG0x9_AL << 5) + ADF4355_REG0x9_SL); 
        }

        public static UInt32 adf4355Reg0x6(decimal fDAC)
        {
            // Compares fDAC with 3400 and 1700 as given, and adds 0, 131072 or 262144 to the base.
            return (UInt32)(55576167 + (fDAC > 3400m ? 0 : fDAC > 1700m ?  131072 : 262144));
        }

        public static UInt32 adf4355Reg0x4(decimal refClock_Hz, int power)
        {
            if ((power > 1) || (power < 0))
                throw new ArgumentOutOfRangeException("Invalid parameter of ADF4355 power on/off!");

            // Repeats the divider choice from adf4355_cal_fPFD without its 10e6–250e6 range check,
            // then shifts RDIV2 to bit 22, RDbl to bit 11 and power (0 or 1) to bit 2.
            UInt32 RDIV2 = (refClock_Hz < 30e6m) ? 1u : 0u;
            UInt32 RDbl;
            
            if (refClock_Hz > 200e6m)
                RDbl = 8;
            else if (refClock_Hz > 100e6m)
                RDbl = 4;
            else if (refClock_Hz > 60e6m)
                RDbl = 2;
            else
                RDbl = 1;

            return 50331648 + (RDIV2 << 22) + (RDbl << 11) + 128 + 24 + ((uint)power << 2);
        }
        public static UInt32[] adf4355Reg0x0To0x2(decimal fDAC,decimal fPFD,decimal stepSize)
        {

            if (fDAC < 0)
                throw new ArgumentOutOfRangeException("Invalid DAC frequency!");

           
            UInt64 vDAC = Convert.ToUInt64(fDAC);

            UInt32[] results = new UInt32[3];

            UInt64 adf4355_Fout = adf4355_cal_Fout(vDAC);

            // Worked through for fDAC 1000e6 and fPFD 30.72e6: Fout is 4000e6, INTn is 130, FRAC0
            // is 0.208333… and FRAC1 is 3495253.
            UInt32 INTn = adf4355_cal_INTn(adf4355_Fout, fPFD);

            decimal FRAC0 = adf4355_cal_FRAC0(adf4355_Fout, fPFD, INTn);

            UInt32 FRAC1 = adf4355_cal_FRAC1(FRAC0);

            UInt32 MOD2  = adf4355_cal_MOD2(fPFD, stepSize);

            UInt32 FRAC2 = adf4355_cal_FRAC2(MOD2, FRAC1, FRAC0);

            results[0] =    (131072) +INTn;
            results[1] =     FRAC1;
            // MOD2 fills the low 14 bits and FRAC2 starts at bit 14.
            results[2] =     (FRAC2 << 14) + MOD2;

            return results;

            

        }
    }
}
