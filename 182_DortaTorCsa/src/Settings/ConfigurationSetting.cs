namespace DortaTor.Csa.Settings
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Serialization;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.Validation.ViewModels;
    using DortaTor.Csa.UI;
    using System.Collections;

#pragma warning disable SA1600, SA1602, SA1203, SA1024, SA1402, SA1300, SA1500

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Settings.xsd")]
    public class ConfigurationSetting : ICloneable, IEquatable<ConfigurationSetting>
    {
        private Func<ConfigurationSettingViewModel> createViewModel;

        private ConfigurationSetting[] itemField;

        private string nameField;

        private string valueField;

        /// <summary>Initializes a new instance of the <see cref="ConfigurationSetting"/> class.
        /// </summary>
        public ConfigurationSetting()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ConfigurationSetting"/> class.
        /// </summary>
        public ConfigurationSetting(string name)
            : this(name, null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ConfigurationSetting"/> class.
        /// </summary>
        public ConfigurationSetting(string name, string value)
        {
            name.AssertNotNullOrEmpty(nameof(name));
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Gets or sets the DisplayName
        /// The DisplayName of this setting used for display purposes
        /// </summary>
        [XmlIgnore]
        public string DisplayName { get; set; }

        /// <summary>Gets or sets the Instructions.
        /// User specified instructions for this setting.
        /// </summary>
        [XmlIgnore]
        public string Instructions { get; set; }

        /// <summary>
        /// Gets the Type
        /// The type of the object referenced by this setting
        /// </summary>
        [XmlIgnore]
        public Type Type { get; private set; }

        /// <summary>
        /// Gets or sets the Widget
        /// The Widgets used to handle input validation of this setting
        /// </summary>
        [XmlIgnore]
        public Widgets Widget { get; set; }

        /// <summary>
        /// Gets a reference to the parent setting (or null for the root)
        /// </summary>
        [XmlIgnore]
        public ConfigurationSetting Parent { get; internal set; }

        /// <summary>
        /// Gets the child items of this setting
        /// </summary>
        [XmlIgnore]
        public IEnumerable<ConfigurationSetting> Items
        {
            get
            {
                if (this.Item != null)
                {
                    return this.Item.AsEnumerable();
                }

                return Enumerable.Empty<ConfigurationSetting>();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to is Readonly
        /// true, if the setting is readonly else false.
        /// </summary>
        [XmlIgnore]
        public bool Readonly { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance contains collection.
        /// true, if the setting contains a collection of rows , else false.
        /// </summary>
        [XmlIgnore]
        public bool ContainsCollection { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance can user add.
        /// true, if the user can add additional rows to the collection else false.
        /// </summary>
        [XmlIgnore]
        public bool CanUserAdd { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance can user remove.
        /// true, if the user can remove rows from the collection else false.
        /// </summary>
        [XmlIgnore]
        public bool CanUserRemove { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance can user reorder.
        /// true, the user can reorder rows within the collection, else false.
        /// </summary>
        [XmlIgnore]
        public bool CanUserReorder { get; private set; }

        /// <summary>
        /// Gets the Validator
        /// The Validator used to validate this setting
        /// </summary>
        [XmlIgnore]
        public ValidationViewModel Validator { get; private set; }

        /// <summary>
        /// Gets the collection validation function. Validates the whole collection when a row is updated.
        /// </summary>
        /// <value>The validation function used to validate the whole collection when a row is updated.</value>
        [XmlIgnore]
        internal Func<ConfigurationSetting, string, ValidationResult> CollectionValidationFunction { get; private set; }

        /// <summary>
        /// Gets the AddRow function used to add a new row to a collection.
        /// </summary>
        /// <value>The add row function used to add a new row to a collection.</value>
        [XmlIgnore]
        internal Func<IEnumerable<ConfigurationSetting>, ConfigurationSetting> AddRowFunction { get; private set; }

        /// <summary>
        /// Gets or sets the remove row action. Performs any clean-up necessary for a query being removed from a collection.
        /// </summary>
        /// <value>The remove row action, perform clean-up here.</value>
        [XmlIgnore]
        internal Action<string> RemoveRowAction { get; set; }

        /// <summary>
        /// Gets or sets the remove row failed action. Performs any follow up necessary if the settingViewModel for a query failed to be removed from a collection.
        /// </summary>
        /// <value>The remove row action, perform a follow up here.</value>
        [XmlIgnore]
        public Action<ConfigurationSettingViewModel> RemoveRowFailedAction { get; set; }

        /// <summary>
        /// Sets the unserialized properties of this setting
        /// </summary>
        /// <typeparam name="T">The type of object referenced by this setting</typeparam>
        /// <param name="widget">The widget used for input validation of this setting</param>
        /// <param name="validator">The validator used to validate this setting</param>
        /// <returns> this setting for chainability</returns>
        public ConfigurationSetting SetUnserializedProperties<T>(Widgets widget, IValidator<T> validator)
        {
            this.Type = typeof(T);
            this.Widget = widget;
            this.Validator = new ValidationViewModel(validator);
            this.Validator = validator.CreateValidationViewModel();

            this.createViewModel = () => ConfigurationSettingViewModel.CreateViewModel(this, validator);
            return this;
        }

        /// <summary>
        /// Swaps the specified setting found in a collection with the setting at  provided index.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="index">The index.</param>
        public void SwapToIndex(string settingName, int index)
        {
            int foundIndex = Array.FindIndex(
                this.Item,
                s => s.Name == settingName);

            if (foundIndex >= 0 && foundIndex != index)
            {
                ConfigurationSetting swapSetting = this.Item[index];
                this.Item[index] = this.Item[foundIndex];
                this.Item[foundIndex] = swapSetting;
            }
        }

        /// <summary>
        /// Sets the collection information.
        /// </summary>
        /// <param name="canUserAdd">if set to true .</param>
        /// <param name="canUserRemove">if set to true .</param>
        /// <param name="addRowFunction">The add row function.</param>
        /// <param name="collectionValidationFunction">The collection validation function to run when a collection is updated.</param>
        /// <param name="canUserReorder">if set to true.</param>
        /// <returns>this</returns>
        public ConfigurationSetting SetCollectionInformation(
            bool canUserAdd,
            bool canUserRemove,
            Func<IEnumerable<ConfigurationSetting>, ConfigurationSetting> addRowFunction,
            Func<ConfigurationSetting, string, ValidationResult> collectionValidationFunction = null,
            bool canUserReorder = false)
        {
            this.ContainsCollection = true;
            this.CanUserAdd = canUserAdd;
            this.CanUserReorder = canUserReorder;
            this.CanUserRemove = canUserRemove;
            this.AddRowFunction = addRowFunction;
            this.CollectionValidationFunction = collectionValidationFunction;
            return this;
        }

        /// <summary>
        /// Sets the collection information.
        /// </summary>
        /// <param name="canUserAdd">if set to true .</param>
        /// <param name="canUserRemove">if set to true .</param>
        /// <param name="addRowFunction">The add row function.</param>
        /// <param name="removeRowAction">The remove row action.</param>
        /// <param name="collectionValidationFunction">The collection validation function to run when a collection is updated.</param>
        /// <param name="canUserReorder">if set to true.</param>
        /// <returns>this</returns>
        public ConfigurationSetting SetCollectionInformation(
            bool canUserAdd,
            bool canUserRemove,
            Func<IEnumerable<ConfigurationSetting>, ConfigurationSetting> addRowFunction,
            Action<string> removeRowAction,
            Func<ConfigurationSetting, string, ValidationResult> collectionValidationFunction = null,
            bool canUserReorder = false)
        {
            this.ContainsCollection = true;
            this.CanUserAdd = canUserAdd;
            this.CanUserReorder = canUserReorder;
            this.CanUserRemove = canUserRemove;
            this.AddRowFunction = addRowFunction;
            this.RemoveRowAction = removeRowAction;
            this.CollectionValidationFunction = collectionValidationFunction;
            return this;
        }

        /// <summary>
        /// Creates the view model for this setting.
        /// </summary>
        /// <returns>a new ConfigurationSettingViewModel corresponding to this setting</returns>
        public ConfigurationSettingViewModel CreateViewModel()
        {
            if (this.createViewModel == null)
            {
                return ConfigurationSettingViewModel.CreateViewModel(this);
            }

            return this.createViewModel();
        }

        /// <summary>
        /// Gets a copy of this setting
        /// </summary>
        /// <returns>a memberwise copy of this object, with copies of its child items</returns>
        public object Clone()
        {
            var cloned = (ConfigurationSetting)this.MemberwiseClone();
            cloned.Item = this.Item?.Select(i => (ConfigurationSetting)i?.Clone()).ToArray();
            cloned.SetChildParents();
            return cloned;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="other">The configuration setting to compare with the current setting.</param>
        /// <returns><c>true</c> if the current object is equal to the <paramref name="other"/> parameter; otherwise, <c>false</c>.</returns>
        public bool Equals(ConfigurationSetting other)
        {
            other.AssertNotNull(nameof(other));

            return this.Name == other?.Name &&
                this.Value == other?.Value &&
                this.Items.OrderBy(x => x.Name).SequenceEqual(other.Items?.OrderBy(x => x.Name));
        }

        private void SetChildParents()
        {
            foreach (var item in this.Items)
            {
                item.Parent = this;
                item.SetChildParents();
            }
        }

        /// <remarks/>
        [XmlElementAttribute("Item")]
        public ConfigurationSetting[] Item
        {
            get
            {
                return this.itemField;
            }

            set
            {
                this.itemField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }

            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }

            set
            {
                this.valueField = value;
            }
        }
    }

#pragma warning restore SA1600, SA1602, SA1203, SA1024, SA1402, SA1300, SA1500
}
