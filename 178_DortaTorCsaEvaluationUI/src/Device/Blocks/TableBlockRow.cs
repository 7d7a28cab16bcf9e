using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A row of a table block: one value per column, which the grid binds to by the column's name.
    /// </summary>
    public class TableBlockRow : DynamicObject, INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the column names of the row, in the order they were added.
        /// </summary>
        public IEnumerable<string> PropertyNames => this.values.Keys;

        public object this[string name]
        {
            get => this.values.TryGetValue(name, out var value) ? value : null;
            set
            {
                this.values[name] = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        public void AddPropertyValue(string name, object value)
        {
            this[name] = value;
        }

        public override IEnumerable<string> GetDynamicMemberNames() => this.values.Keys;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return this.values.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }
    }
}
