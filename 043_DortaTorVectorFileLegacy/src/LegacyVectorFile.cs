/*
 * Internal enumerations name a kind of bitwise operation, such as shifting, reversing, inverting
 * or signedness conversion, and a left or right direction.
 */
using System.Windows.Forms;
using DortaTor.Vector.Common;
using DortaTor.Csa.Numerics;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.VectorFile.Legacy
{
    #region ENums

    internal enum BitwiseOperationType
    {
        Shift,
        Reverse,
        Invert,
        ToUnsigned,
        ToSigned
    }

    internal enum BitwiseOperationDirection
    {
        Left,
        Right
    }

    #endregion
}
