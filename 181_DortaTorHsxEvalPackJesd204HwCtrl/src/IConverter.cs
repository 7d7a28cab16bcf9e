/*
 * Generic contract that maps one source object to a destination type.
 */
using System;

namespace DortaTor.HsxEvalPack.Jesd204HwCtrl
{
    public interface IConverter<TSource, TDestination>
    {
        TDestination Convert(TSource source_object);
    }
}
