/*
 * Kinds of connection edit, which tell endpoint moves apart from intermediate point moves.
 */
using System.Windows;
using DortaTor.Csa.UI.Interfaces;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    internal enum ConnectionRegulationType
    {
        NewConnection,
        AddedOrRemovedPoint,
        MovedEndpoint,
        MovedIntermediatePoint
    }
}
