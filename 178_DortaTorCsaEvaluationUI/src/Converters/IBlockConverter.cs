/*
 * Contract for converters that act on a block's XML element and return nothing.
 */
using System;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Converters
{
    public interface IBlockConverter
    {
        void Convert(XElement element);
    }
}
