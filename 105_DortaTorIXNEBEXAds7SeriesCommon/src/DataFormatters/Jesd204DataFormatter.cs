using System.Numerics;

using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public abstract class Jesd204DataFormatter
    {
        public Jesd204Params Jesd204Params { get; protected set; }
        /// <summary>
        /// Typed as object, so the formatter and its callers must agree on the concrete array type
        /// themselves.
        /// </summary>
        public object Vector { get; protected set; }

        public abstract object FormatData();
        public virtual string Description { get { return "Unknown Jesd204DataFormatter"; } }
    }

    public abstract class ConversionDecorator : Jesd204DataFormatter
    {
        public override string Description
        {
            get
            {
                return "Unknown ConversionDecorator";
            }
        }
    }

}
