/*
 * Range-checks numeric strings by parsing them, along with the min, max and increment bounds, as
 * doubles. It also steps a value up or down by the increment, clamping to the bounds.
 */
using DortaTor.Csa;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using DortaTor.Csa.UI;
using Hardware.IIOSupport.InfoClasses;
using System;

namespace Support.IIO.Models
{
    public class IIORangeValidator : RangeValidator<string>
    {
        private readonly bool ignoreNan;
        private double maxD, minD, incrementD;

        public IIORangeValidator(string min, string max, string increment) : base(min, max, increment, Prefixes.None, Units.None)
        {
            minD = Convert.ToDouble(min);
            maxD = Convert.ToDouble(max);
            incrementD = Convert.ToDouble(increment);
        }

        public override ValidationResult Validate(string data)
        {
            var toValidate = Convert.ToDouble(data);
            if(ignoreNan)
            {
                if(Double.NaN.Equals(toValidate))
                {
                    return ValidationResult.Success;
                }
            }
            // Both bounds are inclusive: with min "0" and max "10", "10" passes and "10.5" fails.
            // A NaN input compares below every number, so it fails.
            if (toValidate.CompareTo(minD) >= 0 && toValidate.CompareTo(maxD) <= 0)
            {
                return ValidationResult.Success;
            }
            // The message uses the unparsed Min and Max strings.
            return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueOutOfRange, "Value must be between {0} and {1}".FormatCurrent(Min, Max));
        }

        public override string ApplyIncrement(string toInc)
        {
            try
            {
                var val = Convert.ToDouble(toInc);
                val += incrementD;
                // With max 10 and increment 0.5, "9.8" gives 10.3, which is above max, so the Max
                // string is returned.
                if(val > maxD || Double.NaN.Equals(val))
                {
                    return this.Max;
                }
                // The result is formatted with the current culture.
                return $"{val}";
            } catch(OverflowException)
            {
                return this.Max;
            }
        }

        public override string ApplyDecrement(string toDec)
        {
            try
            {
                var val = Convert.ToDouble(toDec);
                val -= incrementD;
                if (val < minD || Double.NaN.Equals(val))
                {
                    // A result below min, or NaN, clamps to the Min string, mirroring
                    // ApplyIncrement.
                    return this.Min;
                }
                return $"{val}";
            }
            catch (OverflowException)
            {
                return this.Min;
            }
        }
    }
}
