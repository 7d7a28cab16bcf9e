using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.UI;
using System.Linq;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    /// RegisterBitSliceDevice's ViewModel
    /// </summary>
    public class RegisterBitSliceDeviceViewModel : ViewModelBase
    {
        private BitSliceItem bitSlice;
        private string name;
        private IPagedDeviceParameterViewModel deviceParameterViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceParameterViewModel">The device parameter view model</param>
        /// <param name="bitSlice">The bit slice this view model represents</param>
        public RegisterBitSliceDeviceViewModel(IPagedDeviceParameterViewModel deviceParameterViewModel, BitSliceItem bitSlice)
        {
            this.deviceParameterViewModel = deviceParameterViewModel;
            this.bitSlice = bitSlice;
            // The parameter name is captured once; the bit slice name is used only when that name
            // is null or empty.
            this.name = deviceParameterViewModel.ParameterName;
        }

        /// <summary>
        /// The name of the bit slice
        /// </summary>
        public string Name 
        { 
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    // The fallback is cached, so later changes to BitSlice do not change an
                    // already resolved name.
                    name = bitSlice.Name;
                }

                return name;
            } 
        }

        /// <summary>
        /// The documentation of the bit slice
        /// </summary>
        public string Documentation
        {
            get
            {
                // Documentation of the slice wins; an empty slice text falls back to the parameter
                // description, which may be null on this path.
                if (bitSlice.Parameter is IDocumentedParameter documentedParameter)
                {
                    // Go for the documentation of the slice first, then from the containing field/register
                    return !string.IsNullOrEmpty(documentedParameter.Documentation)
                        ? documentedParameter.Documentation
                        : DeviceParameterViewModel?.ParameterVisibleDescription;
                }

                // Without a documented slice the result is never null.
                return DeviceParameterViewModel?.ParameterVisibleDescription ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns the underlying bit slice.
        /// </summary>
        public BitSliceItem BitSlice
        {
            get => bitSlice;
            set 
            {
                bitSlice = value;
                OnPropertyChanged(nameof(BitSlice));
            }
        }

        /// <summary>
        /// Returns the underlying view model.
        /// </summary>
        public IPagedDeviceParameterViewModel DeviceParameterViewModel
        {
            get => deviceParameterViewModel;
            set 
            { 
                deviceParameterViewModel = value;
                OnPropertyChanged(nameof(DeviceParameterViewModel));
            }
        }
    }
}
