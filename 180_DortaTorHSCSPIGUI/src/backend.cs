using System;

namespace DortaTor.HSC.SPI.GUI {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="GUISchema")]
    public class ChromiumStartup : GUIControl {
        internal override UIElement CreateElement(DortaTor.HSC.SPI.Backend.Board b) {
            this.ConvertStrings();
            return new ChromiumStartupElement(b.GetChip(this.Chip).GetParameterByName(this.Parameter), this.Point, Size1, BackColor);
        }
    }

    public class TwosComp : NationalInstruments.UI.NumericCoercionMode
    {
        //1000000
        private readonly long flip;
        private readonly long min;
        private readonly long max;

        public TwosComp(byte bitWidth, long min, long max)
        {
            flip = (long)Math.Pow(2, bitWidth - 1);
            if (max > flip - 1)
                throw new ArgumentOutOfRangeException("max", "maximum allowed value excedes bitWidth");
            if (min < -flip)
                throw new ArgumentOutOfRangeException("min", "minimum allowed value excedes bitWidth");

            this.min = min < 0 ? min + 2 * flip : min;
            this.max = max;
        }

        public override double CoerceValue(
            NationalInstruments.UI.INumericControl context,
            NationalInstruments.UI.NumericCoercionModeArgs args)
        {
            return ToInterval.CoerceValue(context, args);
        }

        public override double GetNextValue(
            NationalInstruments.UI.INumericControl context,
            NationalInstruments.UI.NumericCoercionModeArgs args)
        {
            double retVal = 0;
            if (args.Value == max)
                retVal = args.Value;
            else if (args.Value >= flip && args.Value < 2 * flip - 1) {
                retVal = args.Value + 1;
            }
            else if (args.Value < flip)
            {
                retVal = args.Value + 1;
            }
            else if (args.Value == 2 * flip - 1)
            {
                retVal = 0;
            }
            return retVal;
        }

        public override double GetPreviousValue(
            NationalInstruments.UI.INumericControl context,
            NationalInstruments.UI.NumericCoercionModeArgs args)
        {
            double retVal = 0;
            if (args.Value == min)
                retVal = args.Value;
            else if (args.Value == 0)
                retVal = 2 * flip - 1;
            else if (args.Value >= flip) {
                retVal = args.Value - 1;
            }
            else if (args.Value < flip)
            {
                retVal = args.Value - 1;
            }
            return retVal;
        }
    }

    public class SignedBinary : NationalInstruments.UI.NumericCoercionMode
    {
        //1000000
        private readonly long flip;
        private readonly long min;
        private readonly long max;

        public SignedBinary(byte bitWidth, long min, long max)
        {
            flip = (long)Math.Pow(2, bitWidth - 1);
            if (max > flip - 1)
                throw new ArgumentOutOfRangeException("max", "maximum allowed value excedes bitWidth");
            if (min < -flip)
                throw new ArgumentOutOfRangeException("min", "minimum allowed value excedes bitWidth");

            this.min = (-min) | flip;
            this.max = max;
        }

        public override double CoerceValue(
            NationalInstruments.UI.INumericControl context,
            NationalInstruments.UI.NumericCoercionModeArgs args)
        {
            return ToInterval.CoerceValue(context, args);
        }

        public override double GetNextValue(
            NationalInstruments.UI.INumericControl context,
            NationalInstruments.UI.NumericCoercionModeArgs args)
        {
            double retVal = 0;
            if (args.Value == max)
                retVal = args.Value;
            else if (args.Value > flip)
            {
                retVal = args.Value - 1;
            }
            else if (args.Value < flip)
            {
                retVal = args.Value + 1;
            }
            else if (args.Value == flip)
            {
                retVal = 0;
            }
            return retVal;
        }

        public override double GetPreviousValue(
            NationalInstruments.UI.INumericControl context,
            NationalInstruments.UI.NumericCoercionModeArgs args)
        {
            double retVal = 0;
            if (args.Value == min)
                retVal = args.Value;
            else if (args.Value == 0)
                retVal = flip;
            else if (args.Value >= flip)
            {
                retVal = args.Value + 1;
            }
            else if (args.Value < flip)
            {
                retVal = args.Value - 1;
            }
            return retVal;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="GUISchema")]
    public class TitaniumAD9516 : GUIControl {
        internal override UIElement CreateElement(DortaTor.HSC.SPI.Backend.Board b) {
            this.ConvertStrings();
            return new TitaniumAD9156Element(b.GetChip(this.Chip).GetParameterByName(this.Parameter), this.Point, Size1, BackColor);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="GUISchema")]
    public class Thermometer : GUIControl {
        internal override UIElement CreateElement(DortaTor.HSC.SPI.Backend.Board b) {
            DortaTor.HSC.SPI.Backend.Parameter p = b.GetChip(this.Chip).GetParameterByName(this.Parameter);
            this.ConvertStrings();
            return new ThermometerElement(p, this.Point, Size1, BackColor);
        }
    }
}
