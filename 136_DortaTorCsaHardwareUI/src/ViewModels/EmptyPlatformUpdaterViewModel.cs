/*
 * Platform updater view model that never offers an update: the flag is false and the command is
 * null.
 */
using System.Windows.Input;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware.UI.ViewModels
{
    public sealed class EmptyPlatformUpdaterViewModel : IPlatformUpdaterViewModel
    {
        public IController Controller { get; set; }
        public bool HasPlatformUpdateCommand => false;
        public ICommand PlatformUpdateCommand => null;
    }
}
