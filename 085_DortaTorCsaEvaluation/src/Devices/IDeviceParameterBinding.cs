/*
 * Describes an object that is bound to a device parameter together with a page index, and that
 * reports changes through INotifyPropertyChanged.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.ComponentModel;

namespace DortaTor.Csa.Evaluation.Devices
{
    public interface IDeviceParameterBinding : INotifyPropertyChanged
    {
        IDeviceParameter BindToDeviceParameter { get; set; }

        int BindToDeviceParameterPageIndex { get; set; }

        bool HasBinding { get; }

        bool HasEnumerationBinding { get; }
    }
}
