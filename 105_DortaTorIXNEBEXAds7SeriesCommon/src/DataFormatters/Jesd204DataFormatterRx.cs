/*
 * Receive-side counterpart of the formatter base: it holds JESD204 parameters set by subclasses
 * and returns an untyped FormatData result. Unlike the transmit base, it has no Vector property.
 * ConversionDecoratorRx overrides only Description.
 */
using System.Numerics;

using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{

    public abstract class Jesd204DataFormatterRx
    {
        public Jesd204Params Jesd204Params { get; protected set; }

        public abstract object FormatData();
        public virtual string Description { get { return "Unknown Jesd204DataFormatterRx"; } }
    }

    public abstract class ConversionDecoratorRx : Jesd204DataFormatterRx
    {
        public override string Description
        {
            get
            {
                return "Unknown ConversionDecoratorRx";
            }
        }
    };
}
