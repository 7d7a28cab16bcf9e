using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Validation.ViewModels;
using System.ComponentModel;

namespace DortaTor.Csa.Settings
{
	/// <summary>
	/// A view model representing a <see cref="ConfigurationSetting"/>.
	/// </summary>
	public sealed class ConfigurationSettingViewModel : ViewModelBase, IIncrementable
	{
		private const string IdColumnName = "SettingsCollectionItemId";

		private readonly ConfigurationSetting setting;
		private readonly List<ConfigurationSettingViewModel> settingItems;
		private readonly DataTable itemCollection;

		private string parameterValue;
		private TypeConverter converter;
		private Func<string, ValidationResult> validationFunction;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSettingViewModel"/> class, setting 
		/// the current <see cref="setting"/>.
		/// </summary>
		/// <param name="setting"></param>
		private ConfigurationSettingViewModel(ConfigurationSetting setting)
		{
			ValidationPath = "Application.Settings";

			this.setting = setting;
			// Child view models are built first because the table's columns come from their
			// sub-items.
			settingItems = new List<ConfigurationSettingViewModel>(setting.Items.Select(s => s.CreateViewModel()));

			if (SettingIsCollection)
			{
				itemCollection = new DataTable("SettingItemCollection");
				itemCollection.Columns.Add(IdColumnName, typeof(string));

				// Columns are the distinct sub-item names across all rows, in order of first
				// appearance. A row lacking a name leaves that cell empty.
				var columnNames = settingItems.SelectMany(x => x.settingItems).Select(x => x.ParameterName).Distinct().ToList();
				// With no rows, column names come from a template row built by AddRowFunction from
				// an empty sequence. If that result is not a ConfigurationSetting, only the id
				// column exists.
				if (!columnNames.Any())
				{
					// No items in the collection.  Get template from the row created via the add row function.
					this.setting.AddRowFunction?.Invoke(Enumerable.Empty<ConfigurationSetting>())?.
						RunIfType<ConfigurationSetting>(row => columnNames = row.Items.Select(x => x.Name).Distinct().ToList());
				}

				columnNames.ForEach(x => itemCollection.Columns.Add(x, typeof(ConfigurationSettingViewModel)));

				settingItems.ForEach(AddSettingItemCollectionRow);

				SettingItemCollection = itemCollection.DefaultView;

				RefreshSettingsCollectionCount();
			}

			// Add is enabled only when AddRowFunction exists, since AddRow invokes it directly.
			AddRowCommand = new Command(this, o => setting.ContainsCollection && CanUserAdd && setting.AddRowFunction != null, o => AddRow());
			RemoveRowCommand = new Command(this, o => setting.ContainsCollection && setting.CanUserRemove, RemoveRow);
			MoveRowUpCommand = new Command(this, o => setting.ContainsCollection && CanUserReorder, MoveRowUp);
			MoveRowDownCommand = new Command(this, o => setting.ContainsCollection && CanUserReorder, MoveRowDown);
		}

		/// <summary>
		/// Gets or sets the <see cref="ConfigurationSetting.Name"/>.
		/// </summary>
		public string ParameterName
		{
			get { return setting.Name; }
			set
			{
				if (setting.Name != value)
				{
					setting.Name = value;
					OnPropertyChanged(nameof(ParameterName));
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="ConfigurationSetting.DisplayName"/>.
		/// </summary>
		public string ParameterDisplayName
		{
			// Falls back to Name when DisplayName is null or empty.
			get { return string.IsNullOrEmpty(setting.DisplayName) ? setting.Name : setting.DisplayName; }
		}

		/// <summary>
		/// Gets the <see cref="ConfigurationSetting.DisplayName"/> followed by a colon.
		/// </summary>
		public string ParameterLabel
		{
			get
			{
				var displayName = string.IsNullOrEmpty(setting.DisplayName) ? setting.Name : setting.DisplayName;
				return (displayName + ":");
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="ConfigurationSetting.Value"/>.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Guaranteed to be non-null by modification through this property.")]
		public string ParameterValue
		{
			get { return parameterValue; }
			set
			{
				if (parameterValue != value)
				{
					// Local Element Tests
					Validation.ClearErrors(() => ParameterValue);
					var result = validationFunction(value);

					// Higher-scope (parent collection) tests.  Only check these if the lower level passed.
					if (!result.IsError)
					{
						// Walks up the parents. Only the nearest ancestor that holds a collection
						// and has a CollectionValidationFunction is consulted; the walk then
						// stops.
						for (var parentSetting = setting.Parent; parentSetting != null; parentSetting = parentSetting.Parent)
						{
							if (parentSetting.ContainsCollection && parentSetting.CollectionValidationFunction != null)
							{
								result = parentSetting.CollectionValidationFunction(setting, value);
								break;
							}
						}
					}

					if (result.IsError)
					{
						Validation.AddError(() => ParameterValue, result.MessageCode, result.Message);
					}

					// The value is stored even when it fails validation, so the edited text stays
					// visible with its error attached.
					parameterValue = value;
					OnPropertyChanged(nameof(ParameterValue));
					// Dependent properties are raised together so bindings refresh the displayed
					// value and error state.
					OnPropertyChanged(nameof(ParameterDisplayValue));
					OnPropertyChanged(nameof(HasError));
					OnPropertyChanged(nameof(ParameterIsReadOnly));
				}
			}
		}

		/// <summary>
		/// Gets the value to be displayed for this setting.
		/// </summary>
		public string ParameterDisplayValue
		{
			get { return ParameterValue; }
		}

		/// <summary>
		/// Instructions for the setting.
		/// </summary>
		public string ParameterInstructions
		{
			get { return setting.Instructions; }
		}

		/// <summary>
		/// Gets a value indicating the <see cref="UI.Widgets"/> used to display the setting value..
		/// </summary>
		public Widgets ParameterWidget
		{
			get { return setting.Widget; }
		}

		/// <summary>
		/// Gets a value indicating whether the setting value is displayed with a check-box.
		/// </summary>
		public bool IsCheckBoxParameter
		{
			get { return ParameterWidget == Widgets.CheckBox; }
		}

		/// <summary>
		/// Gets a value indicating whether the setting value is readonly.
		/// </summary>
		public bool ParameterIsReadOnly
		{
			get { return setting.Readonly; }
		}

		/// <summary>
		/// Gets a value indicating whether the setting value is allowed to be edited.
		/// </summary>
		public bool ParameterIsEnabled
		{
			get { return !setting.Readonly; }
		}

		/// <summary>
		/// Gets the validator defined for the setting.
		/// </summary>
		public ValidationViewModel Validator
		{
			get { return setting.Validator; }
		}

		/// <summary>
		/// Gets a value indicating whether the setting value is itself a simple value.
		/// </summary>
		public bool SettingIsSingleValue { get { return !SettingIsCollection && !setting.Items.Any(); } }

		/// <summary>
		/// Gets a value indicating whether the setting value is itself a compound value with sub-items.
		/// </summary>
		public bool SettingIsMultiValue { get { return !SettingIsCollection && setting.Items.Any(); } }

		/// <summary>
		/// Gets the enumeration of items within this setting.
		/// </summary>
		public IEnumerable<ConfigurationSettingViewModel> SettingItems { get { return settingItems; } }

		/// <summary>
		/// Gets a value indicating whether the setting holds repeating item.
		/// </summary>
		public bool SettingIsCollection { get { return setting.ContainsCollection; } }

		/// <summary>
		/// Gets the collection of settings as a <see cref="DataView"/>.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public DataView SettingItemCollection { get; private set; }

		/// <summary>
		/// Gets or sets the count of collection items including filtered/hidden items.
		/// </summary>
		public int SettingItemCollectionCount { get; set; }

		/// <summary>
		/// Gets a value indicating whether an item can be added to the collection.
		/// </summary>
		public bool CanUserAdd { get { return setting.CanUserAdd; } }

		/// <summary>
		/// Gets the command that adds a collection element.
		/// </summary>
		public System.Windows.Input.ICommand AddRowCommand { get; private set; }

		/// <summary>
		/// Gets a value indicating whether an item can be removed from the collection.
		/// </summary>
		public bool CanUserRemove { get { return setting.CanUserRemove; } }

		/// <summary>
		/// Gets the command that removes a collection element.
		/// </summary>
		public System.Windows.Input.ICommand RemoveRowCommand { get; private set; }

		/// <summary>
		/// Gets a value indicating whether an item's order can be changed in this collection.
		/// </summary>
		public bool CanUserReorder { get { return setting.CanUserReorder; } }

		/// <summary>
		/// Gets the command that moves a collection element up.
		/// </summary>
		public System.Windows.Input.ICommand MoveRowUpCommand { get; private set; }

		/// <summary>
		/// Gets the command that moves a collection element down.
		/// </summary>
		public System.Windows.Input.ICommand MoveRowDownCommand { get; private set; }

		/// <summary>
		/// Instantiate and fully initialize a <see cref="ConfigurationSettingViewModel"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="setting"></param>
		/// <param name="validator"></param>
		/// <returns></returns>
		public static ConfigurationSettingViewModel CreateViewModel<T>(ConfigurationSetting setting, IValidator<T> validator)
		{
			setting.AssertNotNull(nameof(setting));
			validator.AssertNotNull(nameof(validator));

			var result = new ConfigurationSettingViewModel(setting)
			{
				converter = TypeDescriptor.GetConverter(typeof(T))
			};

			result.validationFunction = s =>
			{
				try
				{
					// Conversion uses the invariant culture, so "1.5" converts for a double but
					// "1,5" does not. Every conversion exception becomes a ConversionError result.
					var obj = (T)result.converter.ConvertFromInvariantString(s);
					return validator.Validate(obj);
				}
				catch (FormatException ex)
				{
					return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, "Error converting \"" + s +
						"\" due to input being in the incorrect format: " + ex.Message);
				}
				catch (NotSupportedException)
				{
					return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, "Error converting \"{0}\".".FormatCurrent(s));
				}
				catch (Exception ex)
				{
					return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, "Error converting \"" + s +
						"\" due to " + ex.Message);
				}
			};

			// This must stay after validationFunction is assigned, because the ParameterValue
			// setter calls it. If setting.Value is null, the setter sees no change from the
			// initial null and no validation runs.
			result.ParameterValue = result.setting.Value;
			return result;
		}

		/// <summary>
		/// Instantiate and fully initialize a <see cref="ConfigurationSettingViewModel"/>.
		/// </summary>
		/// <param name="setting"></param>
		/// <returns></returns>
		public static ConfigurationSettingViewModel CreateViewModel(ConfigurationSetting setting)
		{
			setting.AssertNotNull(nameof(setting));
			var result = new ConfigurationSettingViewModel(setting);
			if (setting.Type == null)
			{
				// With no type, any string is accepted.
				result.validationFunction = s => ValidationResult.Success;
			}
			else
			{
				result.converter = TypeDescriptor.GetConverter(setting.Type);
				result.validationFunction = s =>
				{
					try
					{
						// Every conversion exception becomes a ConversionError result.
						result.converter.ConvertFromInvariantString(s);
						return ValidationResult.Success;
					}
					catch (NotSupportedException)
					{
						return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, "Error converting \"{0}\".".FormatCurrent(s));
					}
					catch (Exception ex)
					{
						return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ConversionError, "Error converting \"" + s +
							"\" due to " + ex.Message);
					}
				};
			}

			result.ParameterValue = result.setting.Value;
			return result;
		}

		/// <summary>
		/// Saves changes to a setting.
		/// </summary>
		public void Save()
		{
			// Save the updated values to the underlying setting model
			setting.Value = parameterValue;
			// Children save their own values before this item's membership is reconciled.
			settingItems.ForEach(i => i.Save());

			// Recreate the list - add any items needed
			foreach (var settingsItem in settingItems.Where(x => !setting.Items.Contains(x.setting)))
			{
				setting.AddItem(settingsItem.setting);
			}

			// Remove any as needed
			foreach (var item in setting.Items.Where(x => !settingItems.Any(y => x.Equals(y.setting))))
			{
				setting.RemoveItem(item);
			}
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment()
		{
			int currentValueInt;
			// Values that do not parse as an int are left unchanged.
			if (ParameterValue.TryParse(out currentValueInt))
			{
				ParameterValue = (currentValueInt + 1).ToString();
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement()
		{
			int currentValueInt;
			if (ParameterValue.TryParse(out currentValueInt))
			{
				ParameterValue = (currentValueInt - 1).ToString();
			}
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
			Justification = "No unmanaged resources - only interested in the managed disposables.")]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Children are disposed and the list emptied, so later calls see no items.
				settingItems.ForEach(s => s.Dispose());
				settingItems.Clear();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Adds a value representing a sub-item for a ConfigurationSetting with a collection of items.
		/// </summary>
		/// <param name="item"></param>
		private void AddSettingItemCollectionRow(ConfigurationSettingViewModel item)
		{
			var newRow = itemCollection.NewRow();
			// This Guid is the row identity that command parameters pass to TryGetRow.
			newRow[IdColumnName] = Guid.NewGuid();
			item.settingItems.ForEach(x => newRow[x.ParameterName] = x);
			itemCollection.Rows.Add(newRow);
		}

		private void MoveRow(DataRow row, int fromIndex, int toIndex)
		{
			// Move item in the view model items
			var item = settingItems.ElementAt(fromIndex);
			settingItems.Remove(item);
			settingItems.Insert(toIndex, item);

			// Move item in the setting items
			var itemSetting = setting.Item[fromIndex];
			setting.RemoveItem(itemSetting);
			setting.InsertItem(toIndex, itemSetting);

			// Move associated data row
			var values = row.ItemArray;
			itemCollection.Rows.RemoveAt(fromIndex);
			row.ItemArray = values;
			itemCollection.Rows.InsertAt(row, toIndex);
		}

		private bool TryGetRow(object id, out DataRow row, out int index)
		{
			// The id goes inside a single-quoted DataTable.Select literal, so quotes are doubled:
			// O'Brien becomes 'O''Brien'.
			var escapedId = Convert.ToString(id, CultureInfo.InvariantCulture).Replace("'", "''");
			row = itemCollection.Select($"{IdColumnName} = '{escapedId}'").FirstOrDefault();
			// Row index, settingItems index and setting.Item index are assumed to match. Every
			// add, remove and move must keep these three in the same order.
			index = row == null ? -1 : itemCollection.Rows.IndexOf(row);
			return (index >= 0);
		}

		private void MoveRowDown(object toMove)
		{
			if (TryGetRow(toMove, out DataRow row, out int index))
			{
				// The last row cannot move down.
				if (index < itemCollection.Rows.Count - 1)      // Not last item
				{
					MoveRow(row, index, index + 1);
				}
			}
		}

		private void MoveRowUp(object toMove)
		{
			if (TryGetRow(toMove, out DataRow row, out int index))
			{
				// The first row cannot move up.
				if (index >= 1)      // Not first item
				{
					MoveRow(row, index, index - 1);
				}
			}
		}

		private void RemoveRow(object toRemove)
		{
			// deletedName stays empty when no row matches or the row is read-only, yet
			// RemoveRowAction still runs with it.
			var deletedName = string.Empty;
			if (TryGetRow(toRemove, out DataRow row, out int index))
			{
				var vm = settingItems.ElementAt(index);
				// Read-only rows are kept, and RemoveRowFailedAction is told instead.
				if (!vm.ParameterIsReadOnly)
				{
					deletedName = vm.ParameterName;
					// The row leaves the table, the view model list and setting.Items here, so
					// the three stay in the same order.
					itemCollection.Rows.RemoveAt(index);
					settingItems.Remove(vm);
					setting.RemoveItem(vm.setting);
					// This view model owns its children, so a removed one is disposed here.
					vm.Dispose();
				}
				else
				{
					setting.RemoveRowFailedAction.RunIfNotNull(ra => ra(vm));
				}
			}

			setting.RemoveRowAction.RunIfNotNull(ra => ra(deletedName));
			RefreshSettingsCollectionCount();
		}

		private void AddRow()
		{
			// AddRowFunction receives the current item settings. A null result adds nothing.
			var newsetting = setting.AddRowFunction.Invoke(
				settingItems.Select(x => x.setting).AsEnumerable());

			var newVm = newsetting?.CreateViewModel();
			if (newVm != null)
			{
				// The new setting is added to the model now, so the add loop in Save skips it.
				setting.AddItem(newsetting);
				settingItems.Add(newVm);
				AddSettingItemCollectionRow(newVm);
				RefreshSettingsCollectionCount();

				var lastMsg = Validation.SafeValidationMessages.FirstOrDefault(m => newVm.SettingItems.Contains(m.Owner) || m.Owner.Equals(newVm));
				if (lastMsg != null)
				{
					Validation.RemoveMessage(lastMsg);
					Validation.AddMessage(lastMsg);
				}
			}
		}

		private void RefreshSettingsCollectionCount()
		{
			SettingItemCollectionCount = SettingItemCollection.Count;
			OnPropertyChanged(nameof(SettingItemCollectionCount));
		}
	}
}
