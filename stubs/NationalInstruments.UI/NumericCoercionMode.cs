// Stand-in for NationalInstruments.UI.NumericCoercionMode, NumericCoercionModeArgs and
// INumericControl (Measurement Studio): how a numeric control rounds a value and steps it up or
// down. None keeps the value and steps by CoercionInterval; ToInterval rounds to
// CoercionIntervalBase + k * CoercionInterval. Controls may bring their own modes by overriding.
using System;

namespace NationalInstruments.UI
{
    /// <summary>The numeric control a coercion mode works for.</summary>
    public interface INumericControl
    {
        double Value { get; set; }

        Range Range { get; set; }

        double CoercionInterval { get; set; }

        double CoercionIntervalBase { get; set; }
    }

    public class NumericCoercionModeArgs : EventArgs
    {
        public NumericCoercionModeArgs(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }

    public abstract class NumericCoercionMode
    {
        public static readonly NumericCoercionMode None = new NoCoercion();

        public static readonly NumericCoercionMode ToInterval = new IntervalCoercion();

        public abstract double CoerceValue(INumericControl context, NumericCoercionModeArgs args);

        public virtual double GetNextValue(INumericControl context, NumericCoercionModeArgs args)
        {
            return CoerceValue(context, new NumericCoercionModeArgs(args.Value + Step(context)));
        }

        public virtual double GetPreviousValue(INumericControl context, NumericCoercionModeArgs args)
        {
            return CoerceValue(context, new NumericCoercionModeArgs(args.Value - Step(context)));
        }

        private static double Step(INumericControl context)
        {
            double interval = context.CoercionInterval;
            return interval > 0 && !double.IsInfinity(interval) ? interval : 1.0;
        }

        private sealed class NoCoercion : NumericCoercionMode
        {
            public override double CoerceValue(INumericControl context, NumericCoercionModeArgs args)
            {
                return args.Value;
            }
        }

        private sealed class IntervalCoercion : NumericCoercionMode
        {
            public override double CoerceValue(INumericControl context, NumericCoercionModeArgs args)
            {
                double interval = context.CoercionInterval;
                double value = args.Value;
                if (!(interval > 0) || double.IsInfinity(interval) || double.IsNaN(value) || double.IsInfinity(value))
                    return value;
                double origin = context.CoercionIntervalBase;
                return origin + Math.Round((value - origin) / interval, MidpointRounding.AwayFromZero) * interval;
            }
        }
    }
}
