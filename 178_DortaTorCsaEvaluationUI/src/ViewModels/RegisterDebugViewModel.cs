using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Command = DortaTor.Csa.UI.Controls.Command;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model of the register debugger: reads and writes one register of the selected device, named by
    /// its name or hexadecimal address, and keeps a history of the accesses. The register picked is kept for
    /// each device.
    /// </summary>
    public class RegisterDebugViewModel : ViewModelBase
    {
        private readonly Dictionary<IObjectNode, string> selectedRegisters = new Dictionary<IObjectNode, string>();
        private IObjectNode context;
        private string selectedRegister = string.Empty;
        private string lastValidRegister = string.Empty;
        private string searchText = string.Empty;
        private BigInteger writeData;
        private BigInteger readData;

        public RegisterDebugViewModel()
        {
            History = new ObservableCollection<RegisterDebugHistoryItem>();
            ReadCommand = new Command(this, o => FindRegister() != null, o => Read());
            WriteCommand = new Command(this, o => FindRegister() != null, o => Write());
        }

        /// <summary>
        /// Gets or sets the memory map device whose registers are debugged.
        /// </summary>
        public IObjectNode Context
        {
            get => context;
            set
            {
                if (context != null)
                {
                    selectedRegisters[context] = SelectedRegister;
                }

                context = value;
                selectedRegister = context != null && selectedRegisters.TryGetValue(context, out var name) ? name : string.Empty;
                lastValidRegister = selectedRegister;
                searchText = selectedRegister;
                OnPropertyChanged(nameof(Context));
                OnPropertyChanged(nameof(SelectedRegister));
                OnPropertyChanged(nameof(RegisterNames));
            }
        }

        /// <summary>
        /// Gets the names of the device's registers, offered while typing.
        /// </summary>
        public IEnumerable<string> RegisterNames => Registers.Select(r => r.Name).ToList();

        /// <summary>
        /// Gets or sets the register typed or picked: a name or a hexadecimal address.
        /// </summary>
        public string SelectedRegister
        {
            get => selectedRegister;
            set
            {
                if (SetPropertyValue(ref selectedRegister, value ?? string.Empty))
                {
                    searchText = selectedRegister;
                    if (FindRegister() != null)
                    {
                        lastValidRegister = selectedRegister;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the text the register suggestions are filtered by.
        /// </summary>
        public string SearchText => searchText;

        public BigInteger WriteData
        {
            get => writeData;
            set => SetPropertyValue(ref writeData, value);
        }

        public BigInteger ReadData
        {
            get => readData;
            private set => SetPropertyValue(ref readData, value);
        }

        public ObservableCollection<RegisterDebugHistoryItem> History { get; }

        public ICommand ReadCommand { get; }

        public ICommand WriteCommand { get; }

        /// <summary>
        /// The drop-down arrow offers every register.
        /// </summary>
        public void OnArrowClicked()
        {
            searchText = string.Empty;
        }

        /// <summary>
        /// Leaving the box with a text that names no register brings back the last register that did.
        /// </summary>
        public void OnLostFocs()
        {
            if (FindRegister() == null)
            {
                SelectedRegister = lastValidRegister;
            }
        }

        private IEnumerable<IRegister> Registers =>
            (context as IMemoryMapDevice)?.MemoryMap?.RegisterMaps.SelectMany(m => m.Registers) ?? Enumerable.Empty<IRegister>();

        private IRegister FindRegister()
        {
            var text = SelectedRegister.Trim();
            if (text.Length == 0)
            {
                return null;
            }

            var byName = Registers.FirstOrDefault(r => r.Name.EqualsIgnoreCase(text));
            if (byName != null)
            {
                return byName;
            }

            var hex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text;
            return int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var address)
                ? Registers.FirstOrDefault(r => r.Address == address)
                : null;
        }

        private void Read()
        {
            var register = FindRegister();
            var read = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            read.MemoryMap = ((IMemoryMapDevice)context).MemoryMap;
            read.RegisterToRead = register;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();
            ReadData = read.Result;
            AddHistory("Read", register, ReadData);
        }

        private void Write()
        {
            var register = FindRegister();
            var write = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            write.MemoryMap = ((IMemoryMapDevice)context).MemoryMap;
            write.RegisterToWrite = register;
            write.Data = WriteData;
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();
            AddHistory("Write", register, WriteData);
        }

        private void AddHistory(string action, IRegister register, BigInteger data)
        {
            History.Add(new RegisterDebugHistoryItem(action, register.Name, "0x" + register.Address.ToString("X4", CultureInfo.InvariantCulture), "0x" + data.ToString("X", CultureInfo.InvariantCulture)));
        }
    }
}
