using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using System;
using System.Linq;

namespace Chip.ADF4371
{
    /// <summary>
    /// The ADF4371Chip class contains all of the software block methods that encompass all the ADF4371 virtual parameters and their
    /// associated register bit values.
    /// The calculations are done in the class and interact with other parameter values and incoming user inputs.
    /// </summary>
    partial class ADF4371Chip
    {
        /// <summary>
        /// Block method to calculate the 8 divided RF output frequency.
        /// </summary>
        private void RFoutFreqCal_8(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {
            //Define VCO and RFout frequency
            decimal VCO_frequency = VCOfreq.Data;

            //Define output divider values by unpacking dropdown control selection and convert to a corresponding divider in the next if loop
            int OutpDI = out_div.Data;
            // The output divider field holds an exponent, not the divider itself, so 0..6 become
            // dividers 1..64 after the power of two below.
            int RFenableData = rf_en.Data;

            //RFoutDivider conversion from selection string to the actual divider of the 2^value indicated 
            if (OutpDI == 7)     //value of 7 indicates an automatic divider choice to be made
            {
                // Treating the automatic setting as exponent 0 makes the output equal the VCO
                // frequency until a real divider is chosen.
                OutpDI = 0;  //automatic divider state is 0
            }

            //mathematical power divider calculation 2 to the division factor output from the drop box selection 
            OutpDI = (int)Math.Pow(2, OutpDI);
            var Mode = Convert.ToBoolean(this.Mode.Data);      //Calc mode

            //calculate output if output is enabled
            if ((RFenableData == 1))
            {
                // Example: a 5 GHz VCO with divider field 3 gives 5e9 / 8 = 625 MHz.
                RFoutFreq_8.Data = VCO_frequency / OutpDI;
            }

            // Any RF_EN value other than 0 or 1 leaves the previous output value in place.
            if (RFenableData == 0)
            {
                RFoutFreq_8.Data = 0;       //Output is off if this condition is met.
            }
        }

        /// <summary>
        /// Block method to calculate the Auxiliary 8 divided RF output frequency.
        /// </summary>
        private void AuxRFoutFreqCal_8(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {
            //Define VCO and RFout frequency
            decimal VCO_frequency = VCOfreq.Data;

            //Define output divider values by unpacking dropdown control selection and convert to a corresponding divider in the next if loop
            int OutpDI = out_div.Data;
            // PDB_AUX gates the auxiliary output; when it is 0 the output reads zero whatever the
            // frequency select says.
            int PDB_aux = pdb_aux.Data;
            // AUX_FREQ_SEL chooses between the divided output (0) and the undivided VCO frequency
            // (any other value).
            int AuxFreq = aux_freq_sel.Data;

            //RFoutDivider conversion from selection string to the actual divider of the 2^value indicated 
            if (OutpDI == 7)     //value of 7 indicates an automatic divider choice to be made
            {
                // The same exponent mapping as the main output is used, so both outputs share one
                // divider setting.
                OutpDI = 0;  //automatic divider state is 0
            }

            //mathematical power divider calculation 2 to the division factor output from the drop box selection 
            OutpDI = (int)Math.Pow(2, OutpDI);

            //calculate output if output is enabled 
            if (PDB_aux == 0)
            {
                Aux_RFoutFreq_8.Data = 0;       //Output is off if this condition is met.
            }

            // Values of PDB_AUX other than 0 or 1 leave the auxiliary output untouched.
            if (PDB_aux == 1)
            {
                if (AuxFreq == 0)
                {
                    Aux_RFoutFreq_8.Data = VCO_frequency / OutpDI;
                }
                else
                {
                    // The non-zero selection bypasses the output divider, so the aux output reads
                    // the full VCO frequency.
                    Aux_RFoutFreq_8.Data = VCOfreq.Data;
                }
            }
        }


        /// <summary>
        /// Block method to calculate the 16 and 32 divided RF output frequencies when selecting those dividers.
        /// </summary>
        private void RFoutFreqCal_16_32(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {
            //Define VCO and RFout frequency
            decimal VCO_frequency = VCOfreq.Data;

            //Define multiplier values from the doubler and quadrupler enables
            int X2_DI = x2.Data;
            // Enable bits are turned into multiplication factors here: 0 becomes 1 and anything
            // else becomes 2 or 4.
            int X4_DI = x4.Data;

            // After this mapping the factors are never 0, so the "both zero" branch below cannot
            // be taken.
            if (X2_DI == 0)
            {
                X2_DI = 1;
            }
            else { X2_DI = 2; }

            if (X4_DI == 0)
            {
                X4_DI = 1;
            }
            else { X4_DI = 4; }

            // Mode is read but has no effect on the outputs computed here.
            var Mode = Convert.ToBoolean(this.Mode.Data);      //Calc mode


            //calculate output if output is enabled
            if (X2_DI == 0 && X4_DI == 0)
            {
                RFoutFreq_16.Data = 0;       //Output is off if this condition is met.
                RFoutFreq_32.Data = 0;
            }
            else if (X2_DI == 2 && X4_DI == 4)
            {
                // Example: a 5 GHz VCO with both enabled gives 10 GHz on the doubled output and 20
                // GHz on the quadrupled output.
                RFoutFreq_16.Data = VCOfreq.Data * X2_DI;
                RFoutFreq_32.Data = VCOfreq.Data * X4_DI;
            }

            else if (X2_DI == 2 && X4_DI == 1)
            {
                RFoutFreq_16.Data = VCOfreq.Data * X2_DI;
                RFoutFreq_32.Data = 0;
            }
            else if (X2_DI == 1 && X4_DI == 4)
            {
                RFoutFreq_16.Data = 0;
                RFoutFreq_32.Data = VCOfreq.Data * X4_DI;
            }
            else
            {
                // Reached when both multipliers are disabled (factors 1 and 1); both outputs read
                // zero.
                RFoutFreq_16.Data = 0;       //Output is off if this condition is met.
                RFoutFreq_32.Data = 0;
            }
        }

        /// <summary>
        /// Block method to calculate the N value.
        /// </summary>
        private void NCalc()
        {

            //Define inputs
            decimal frac1s = (decimal)frac1word.Data;
            // Words are converted to decimal so the fraction keeps full precision instead of using
            // integer division.
            decimal frac2s = (decimal)frac2word.Data;
            // A modulus word of zero would throw a divide-by-zero exception in the expression
            // below.
            decimal mods = (decimal)mod2word.Data;
            // Per this formula, N = INT + (FRAC1 + FRAC2/MOD2) / 2^25.
            decimal ints = (decimal)int_word.Data;

            //define 25 bit shift (2 to the 25)
            decimal shift = 33554432;

            //run n shift
            NValue.Data = ints + ((frac1s + frac2s / (mods)) / shift);

        }


        /// <summary>
        /// Block method to calculate the PFD frequency.
        /// </summary>
        private void PFDFreqCal(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {
            //calculate multiplier for the reference doubler
            decimal RefFreq = Convert.ToDecimal(RefFreq = this.RefFreq.Data);
            // Enable bits are turned into factors: the doubler gives 1 or 2, RDIV2 gives 1 or 2.
            int RefD = ref_doub.Data;
            if (RefD == 0)
            { RefD = 1; }
            else
            { RefD = 2; }

            //calculate divider for RDIV2
            int RDIV2 = rdiv2.Data;
            if (RDIV2 == 0)
            { RDIV2 = 1; }
            else
            { RDIV2 = 2; }

            //calculate R word and service possible zero divisor
            int RWordData = r_word.Data;
            // An R word of 0 is treated as 32, which prevents dividing by zero.
            if (RWordData == 0)
            { RWordData = 32; }

            //calculate PFD freq.
            decimal PFDfreqcal = (RefFreq * RefD / RDIV2 / RWordData);

            // Example: a 100 MHz reference with the doubler on, RDIV2 off and R = 1 gives a 200
            // MHz PFD.
            PFDFreq.Data = PFDfreqcal;
        }

        /// <summary>
        /// Block method to calculate the VCO core, synthesizer lock timeout, and VCO ALC timeout settings.
        /// </summary>
        private void calCalculation(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {

            // The band divider, both timeouts and TIMEOUT all come from the PFD frequency; above
            // 125 MHz it is halved first.
            decimal PFDFreqHz = PFDFreq.Data;
            // Holds each intermediate register value before clamping and narrowing to a byte.
            decimal offset_20; //VCO_Band_Division divided by 2.4 MHz fRef

            // A PFD of exactly 125 MHz is handled by the first branch, without halving.
            if (PFDFreqHz <= 125000000)
            {
                // Rounded up and clamped to 1..255. Example: a 100 MHz PFD gives ceil(41.67) = 42.
                offset_20 = Math.Ceiling(PFDFreqHz / 2400000);
                if (offset_20 > 255)
                    offset_20 = 255;
                else if (offset_20 < 1)
                    offset_20 = 1;
                vco_band_div.Data = (byte)offset_20;


                // Rounded up and clamped to 2..31. Example: 100 MHz * 20 us / 1024 gives
                // ceil(1.95) = 2.
                offset_20 = (decimal)Math.Ceiling((Double)PFDFreqHz * 0.00002 / 1024);
                if (offset_20 > 31)
                    offset_20 = 31;
                else if (offset_20 < 2)
                    offset_20 = 2;
                synth_lock_timeout.Data = (byte)offset_20;

                // The same rule over 50 us, so it needs synth_lock_timeout to be set first.
                // Example: 100 MHz gives ceil(4.88) = 5.
                offset_20 = (decimal)Math.Ceiling((Double)PFDFreqHz * 0.00005 / 1024);
                if (offset_20 > 31)
                    offset_20 = 31;
                else if (offset_20 < 2)
                    offset_20 = 2;
                vco_alc_timeout.Data = (byte)offset_20;

                // These are the remainders left after the 1024-count blocks above, so the timeout
                // registers must be written before they are read here.
                int offset1 = (int)Math.Ceiling((Double)PFDFreqHz * 0.00002 - 1024 * synth_lock_timeout.Data);
                int offset2 = (int)Math.Ceiling((Double)PFDFreqHz * 0.00005 - 1024 * vco_alc_timeout.Data);
                var val = Math.Max(offset1, offset2);
                // The value is clamped to 2..1023, but the byte cast wraps anything above 255.
                if (val > 1023)
                    val = 1023;
                else if (val < 2)
                    val = 2;
                timeout.Data = (byte)val;
            }

            if (PFDFreqHz > 125000000)
            {
                // Above 125 MHz the same formulas use half the PFD. Example: 200 MHz acts as 100
                // MHz, which gives a band divider of 42.
                PFDFreqHz = PFDFreqHz / 2;
                offset_20 = Math.Ceiling(PFDFreqHz / 2400000);
                if (offset_20 > 255)
                    offset_20 = 255;
                else if (offset_20 < 1)
                    offset_20 = 1;
                vco_band_div.Data = (byte)offset_20;


                offset_20 = (decimal)Math.Ceiling((Double)PFDFreqHz * 0.00002 / 1024);
                if (offset_20 > 31)
                    offset_20 = 31;
                else if (offset_20 < 2)
                    offset_20 = 2;
                synth_lock_timeout.Data = (byte)offset_20;

                offset_20 = (decimal)Math.Ceiling((Double)PFDFreqHz * 0.00005 / 1024);
                if (offset_20 > 31)
                    offset_20 = 31;
                else if (offset_20 < 2)
                    offset_20 = 2;
                vco_alc_timeout.Data = (byte)offset_20;

                int offset1 = (int)Math.Ceiling((Double)PFDFreqHz * 0.00002 - 1024 * synth_lock_timeout.Data);
                int offset2 = (int)Math.Ceiling((Double)PFDFreqHz * 0.00005 - 1024 * vco_alc_timeout.Data);
                var val = Math.Max(offset1, offset2);
                if (val > 1023)
                    val = 1023;
                else if (val < 2)
                    val = 2;
                timeout.Data = (byte)val;


            }
        }

        private void ManualCal(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer args2)
        {

        }

        /// <summary>
        /// Block method to calculate the total calibration time.
        /// </summary>
        private void CalculateTotalCalTime()
        {
            decimal PFDFreqHz = PFDFreq.Data;
            // Time in seconds = (lock timeout*1024+TIMEOUT)/PFD + 11*(16*band div)/PFD + 63*(ALC
            // timeout*1024+TIMEOUT)/PFD, with the last two terms rounded to 12 decimal places.
            decimal totCaltime = (decimal)(synth_lock_timeout.Data * 1024 + timeout.Data) / PFDFreqHz + Math.Round(16 * vco_band_div.Data / PFDFreq.Data, 12, MidpointRounding.AwayFromZero) * 11 + Math.Round((decimal)(vco_alc_timeout.Data * 1024 + timeout.Data) / PFDFreq.Data, 12, MidpointRounding.AwayFromZero) * 7 * 9;

            // Scaled to microseconds for display. A PFD of zero throws a divide-by-zero exception
            // above.
            totCaltime = totCaltime * 1000000;
            TotCalt.Data = (Double)totCaltime;
        }

        /// <summary>
        /// Block method to calculate the resynchronization time out.
        /// </summary>
        private void CalculateResyncTimeout()
        {
            // The divider count divided by the PFD in MHz gives microseconds, rounded to 3 places.
            // Example: 1000 counts at 100 MHz gives 10.
            ResyncTimeout.Data = Math.Round((decimal)phase_resync.Data / (PFDFreq.Data / 1000000), 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Block method to calculate the charge pump bleed setting.
        /// </summary>
        private void CalculateBleed()
        {
            // Bleed = 4 * (PFD/VCO) * (CP code + 1) * 93.33, rounded half away from zero.
            int CP_Current = cp_current.Data;

            //ICP
            decimal SetICP = 4 * (PFDFreq.Data / VCOfreq.Data) * (CP_Current + 1) * 93.3333333333333M;
            SetICP = Math.Round(SetICP, 0, MidpointRounding.AwayFromZero);
            // Example: a 100 MHz PFD, a 5 GHz VCO and CP code 15 give 4*0.02*16*93.33 = 119.47,
            // which rounds to 119. Results above 255 throw on the byte conversion.
            bleed_icp.Data = (byte)SetICP;
        }

        /// <summary>
        /// Block method to write quad bias and band selection values based on output frequency.
        /// </summary>
        private void CalQuadBiasBand()
        {
            decimal RFout = RFoutFreq_16.Data;
            decimal RFout32 = RFoutFreq_32.Data;

            //added X4 dependent frequency selection for quadbias settings
            if (x4.Data == 1)
            {
                // The quadrupler bands cover 16 GHz up to and including 32 GHz; outside that range
                // the bias and filter keep their previous values.
                if (RFout32 >= (decimal)1.6E10 && RFout32 < (decimal)1.8E10)
                {
                    quad_bias.Data = 3;
                    quad_filter.Data = 7;
                }
                else if (RFout32 >= (decimal)1.8E10 && RFout32 < (decimal)1.9E10)
                {
                    quad_bias.Data = 3;
                    quad_filter.Data = 3;
                }
                else if (RFout32 >= (decimal)1.9E10 && RFout32 < (decimal)2.05E10)
                {
                    quad_bias.Data = 0;
                    quad_filter.Data = 1;
                }
                else if (RFout32 >= (decimal)2.05E10 && RFout32 < (decimal)2.6E10)
                {
                    quad_bias.Data = 0;
                    quad_filter.Data = 0;
                }
                else if (RFout32 >= (decimal)2.6E10 && RFout32 <= (decimal)3.2E10)
                {
                    quad_bias.Data = 1;
                    quad_filter.Data = 0;
                }
            }

            //added X2 dependent frequency selection for x2bias settings
            if (x2.Data == 1)
            {
                x2_bias.Data = 3;
                // The separate if below also runs, but it cannot match anything under 8.4 GHz, so
                // filter 7 holds.
                if (RFout < (decimal)8.4E9)
                {
                    x2_filter.Data = 7;
                }
                if (RFout >= (decimal)8.4E9 && RFout < (decimal)9.4E9)
                {
                    x2_filter.Data = 6;
                }
                else if (RFout >= (decimal)9.4E9 && RFout < (decimal)1.0E10)
                {
                    x2_filter.Data = 5;
                }
                else if (RFout >= (decimal)1.0E10 && RFout < (decimal)1.15E10)
                {
                    x2_filter.Data = 4;
                }
                else if (RFout >= (decimal)1.15E10 && RFout < (decimal)1.22E10)
                {
                    x2_filter.Data = 3;
                }
                else if (RFout >= (decimal)1.22E10 && RFout < (decimal)1.37E10)
                {
                    x2_filter.Data = 2;
                }
                else if (RFout >= (decimal)1.37E10 && RFout < (decimal)1.45E10)
                {
                    x2_filter.Data = 1;
                }
                else if (RFout >= (decimal)1.45E10)
                {
                    x2_filter.Data = 0;
                }
            }
        }

        /// <summary>
        /// Block method to calculate the ADC clock divider
        /// </summary>
        private void CalculateADC_CLK()
        {
            // The ADC clock divider is (PFD/100 kHz - 2)/4, rounded half away from zero; the PFD
            // is halved first when above 125 MHz.
            decimal PFD = PFDFreq.Data;
            // A PFD of exactly 125 MHz is handled by the first branch, without halving.
            if (PFD <= (decimal)1.25E8)
            {
                // Example: a 100 MHz PFD gives (1000 - 2)/4 = 249.5, which rounds to 250. Below
                // 200 kHz the result is negative and the byte cast throws.
                decimal ADC_CLK_DIV_DEC = Math.Round(((PFD / 1E5M) - 2) / 4, 0, MidpointRounding.AwayFromZero);
                if (ADC_CLK_DIV_DEC < 256)
                {
                    adc_clk_div.Data = (byte)ADC_CLK_DIV_DEC;
                }
                else
                {
                    adc_clk_div.Data = 255;
                }
            }
            if (PFD > (decimal)1.25E8)
            {
                PFD = PFD / 2;
                decimal ADC_CLK_DIV_DEC = Math.Round(((PFD / 1E5M) - 2) / 4, 0, MidpointRounding.AwayFromZero);
                if (ADC_CLK_DIV_DEC < 256)
                {
                    adc_clk_div.Data = (byte)ADC_CLK_DIV_DEC;
                }
                else
                {
                    adc_clk_div.Data = 255;
                }
            }
        }

        /// <summary>
        /// Block method to calculate the sigma delta fractional zero setting.
        /// </summary>
        private void SDFrac0Cal()
        {
            // With both fractional words at zero the loop runs integer-N, so FRAC0 and LDP are set
            // together.
            var frac1 = frac1word.Data;
            var frac2 = frac2word.Data;
            if ((frac1 == 0) && (frac2 == 0))
            {
                sd_en_frac0.Data = 1;
                ldp.Data = 1;
            }
            else
            {
                sd_en_frac0.Data = 0;
                ldp.Data = 0;
            }
        }

        /// <summary>
        /// Block method to calculate the variable modulus.
        /// </summary>
        private void VarModCal()
        {
            // Only FRAC2 decides this; FRAC1 is a binding input but is not read.
            var frac2 = frac2word.Data;
            if (frac2 == 0)
                var_mod.Data = 0;
            else
                var_mod.Data = 1;
        }

        /// <summary>
        /// Block method to calculate the bleed toggle setting.
        /// </summary>
        private void BleedCal()
        {
            var frac1 = frac1word.Data;
            var frac2 = frac2word.Data;
            if ((frac1 == 0) && (frac2 == 0))
                bleed_en.Data = 0;
            else
                bleed_en.Data = 1;
        }

        /// <summary>
        /// Block method to calculate the VCO core setting based on the VCO data readback value.
        /// </summary>
        private void BandCalc()
        {

            // Readback ranges 768..1023 and 1280..2047 match no branch and leave the core value
            // unchanged.
            var VCODataCalcC = (decimal)VCOData.Data;

            if (VCODataCalcC <= 511)
            { VCOCore.Data = 0x1; }
            else if (VCODataCalcC >= 512 & VCODataCalcC <= 767)
            { VCOCore.Data = 0x2; }
            else if (VCODataCalcC >= 1024 & VCODataCalcC <= 1279)
            { VCOCore.Data = 0x3; }
            else if (VCODataCalcC >= 2048) { VCOCore.Data = 0x4; }

        }

        /// <summary>
        /// Placeholder block method for automatic readback calibration enable.
        /// </summary>
        private void AutoRBEnabled()
        {

        }

        /// <summary>
        /// Block method to calculate the integer word, fractional doubled words, and modulus doubled word for frequency inputs.
        /// </summary>
        private void AutoFreqCal(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {
            decimal NMin;
            // 2^25 is the FRAC1 resolution; FRAC2/MOD2 then refine the remainder below one FRAC1
            // step.
            uint nMod = 33554432;       //2^25
            // MOD2 cannot exceed this maximum (14-bit).
            uint maxMod = 16383;
            decimal savOM = 0;

            decimal M = 1000;
            decimal MaxmodVal = 1000;
            decimal LCM;
            decimal savFR;
            decimal FOM;
            decimal tempNCal = NValue.Data;

            int outputDivReg = out_div.Data;

            if (outputDivReg == 7)               //7 is auto select for RF divider
            {
                outputDivReg = 0;
            }

            outputDivReg = (int)Math.Pow(2, outputDivReg);

            decimal RFoutFreqCal = VCOfreq.Data;
            decimal PFDFreqVal = PFDFreq.Data;
            decimal val, val2;


            if (fb_sel.Data == 0)
            {
                // With FB_SEL = 0 the feedback is taken after the output divider, so N uses the
                // VCO frequency divided by it.
                val = RFoutFreqCal / outputDivReg / PFDFreqVal;
            }
            else
            {
                val = RFoutFreqCal / PFDFreqVal;
            }

            // The truncated integer part becomes the INT word and the fractional part scaled by
            // 2^25 becomes FRAC1. The uint casts throw on negative values or values of 2^32 and
            // above.
            val2 = (uint)val;
            NMin = (uint)((val - val2) * nMod);
            FOM = ((val - val2) * nMod - NMin);


            // FOM is what is left after FRAC1. The search finds the smallest modulus z ≤ 16383
            // that makes FOM*z whole to within 1e-12.
            if (FOM != 0)
            {
                // If no z fits, the maximum modulus is kept with the rounded FOM*16383 as FRAC2.
                M = 16383;
                savFR = (uint)(Math.Round(FOM * M, 0, MidpointRounding.AwayFromZero));
                decimal tempFOM = Math.Round(FOM, 15, MidpointRounding.AwayFromZero);

                for (int z = 1; z < 16384; z++)
                {
                    decimal tempLCM = tempFOM * z;

                    if (Math.Abs(Math.Round(tempLCM) - tempLCM) <= 1e-12M)
                    {
                        M = (uint)z;
                        savFR = (uint)Math.Round(tempLCM);
                        break;
                    }
                }
                MaxmodVal = M;
                savOM = savFR;
            }
            // Reduces FRAC2/MOD2 to lowest terms; with FOM = 0 this gives GCD(1000,0) = 1000, so
            // MOD2 becomes 1 and FRAC2 becomes 0.
            LCM = GCD(MaxmodVal, savOM);

            MaxmodVal = MaxmodVal / LCM;      //calculated mod
            savOM = savOM / LCM;              //calculated frac2word

            // This cannot happen after the search above, because M never exceeds 16383.
            if (MaxmodVal > maxMod)
            {
                MaxmodVal = maxMod;
                savOM = MaxmodVal * FOM;

            }
            LCM = GCD(MaxmodVal, savOM);
            MaxmodVal = MaxmodVal / LCM;
            savOM = savOM / LCM;


            // N is rebuilt from the chosen words, so it reflects the rounding the words carry.
            tempNCal = val2 + ((NMin + (savOM / MaxmodVal)) / nMod);

            int_word.Data = (int)val2;
            mod2word.Data = (int)MaxmodVal;
            frac1word.Data = (int)NMin;
            frac2word.Data = (int)savOM;
            NValue.Data = tempNCal;
            VCOfreq.Data = RFoutFreqCal;
        }

        /// <summary>
        /// Helper method to calculate the greatest common divisor.
        /// </summary>
        private decimal GCD(decimal a, decimal b)
        {
            // Euclid by remainder; a zero operand returns the other. Both operands are expected to
            // be non-negative.
            if (a == 0)
            {
                return a + b;
            }
            if (b == 0)
            {
                return a + b;
            }
            if (a > b)
            {
                return GCD(a % b, b);
            }
            else
            {
                return GCD(a, b % a);
            }
        }


        /// <summary>
        /// Block method to calculate the VCO frequency that can be read by the user.
        /// </summary>
        private void VcoFreqCal(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {
            var frac1_s = (Decimal)frac1word.Data;
            var frac2_s = (Decimal)frac2word.Data;
            var mod_s = (Decimal)mod2word.Data;
            var int_s = (Decimal)int_word.Data;
            var PFD = PFDFreq.Data;
            decimal tempVCOfreq;

            //Calculate VCO Freq. 
            tempVCOfreq = frac2_s / mod_s;
            tempVCOfreq = tempVCOfreq + frac1_s;
            tempVCOfreq = tempVCOfreq / ((Decimal)Math.Pow(2, 25));
            tempVCOfreq = tempVCOfreq + int_s;
            // VCO = PFD * (INT + (FRAC1 + FRAC2/MOD2)/2^25), times the output divider when
            // FB_SEL = 0. This is the inverse of the word calculation in auto mode.
            tempVCOfreq = tempVCOfreq * PFD;
            if (fb_sel.Data == 0)
            {
                int outDiv = out_div.Data;
                if (outDiv == 7)
                    outDiv = 0;
                tempVCOfreq = tempVCOfreq * (decimal)Math.Pow(2, outDiv);
            }

            //write back VCO frequency
            VCOfreq.Data = tempVCOfreq;
        }
        
        /// <summary>
        /// Helper method to clear the software method bindings.
        /// </summary>
        private void ClearBindings()
        {
           // All bindings are dropped, including the Mode binding, so SetupBindings must run
           // straight after to restore them.
           InternalParameterBindings.Dispose();
        }

        /// <summary>
        /// Block method for selecting between manual and auto modes for frequency or register inputs. This controls data entry for frequency or register writes.
        /// </summary>
        private void ModeSelect(IDeviceParameterDataProvider eventSender, IDeviceParameterDataConsumer inputParameters)
        {

            // The bindings are rebuilt because the direction of the VCO binding depends on Mode.
            ClearBindings();
            SetupBindings();
        }


        /// <summary>
        /// Block method to set the register 10 bits for N calc mode.
        /// </summary>
        private void SetR10()
        {
            var N = (int)int_word.Data;
            // Only the low 8 bits of the integer word go into register 10.
            R10.Data = (N & 0xff);           //User inputted N value goes here 
        }

        void Blank(IDeviceParameterDataProvider arg1, IDeviceParameterDataConsumer arg2)
        {
        }



    }
}
