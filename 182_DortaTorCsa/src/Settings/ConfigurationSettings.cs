using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Validation;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace DortaTor.Csa.Settings
{
	/// <summary>
	/// A collection of <see cref="ConfigurationSetting"/> elements.
	/// </summary>
	[Serializable]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "DortaTor/Csa/Settings.xsd")]
	public class ConfigurationSettings : IEquatable<ConfigurationSettings>
	{
		private ConfigurationSetting[] itemField;
		private string nameField;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSettings"/> class.
		/// </summary>
		public ConfigurationSettings()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSettings"/> class.
		/// </summary>
		/// <param name="name"></param>
		public ConfigurationSettings(string name)
		{
			name.AssertNotNullOrEmpty(nameof(name));
			Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSettings"/> class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="settings"></param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ConfigurationSettings(string name, IEnumerable<ConfigurationSetting> settings)
		{
			name.AssertNotNullOrEmpty(nameof(name));
			settings.AssertNotNull(nameof(settings));

			Name = name;
			settings.ForEach(item => this.AddItem(item));
		}

		/// <summary>
		/// Occurs when the settings are updated.
		/// </summary>
		public event EventHandler SettingsUpdated;

		/// <summary>
		/// Gets or sets the array of <see cref="ConfigurationSetting"/> elements.
		/// </summary>
		[XmlElement("Item")]
		public ConfigurationSetting[] Item
		{
			get { return itemField; }
			set { itemField = value; }
		}

		/// <summary>
		/// Gets or sets the name of the settings.
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}

		/// <summary>
		/// Gets a sequence of <see cref="ConfigurationSetting"/> elements.
		/// </summary>
		[XmlIgnore]
		public IEnumerable<ConfigurationSetting> Items
		{
			get
			{
				if (Item != null)
				{
					return Item.AsEnumerable();
				}

				return Enumerable.Empty<ConfigurationSetting>();
			}
		}

		/// <summary>
		/// Serializes the settings to an XML element.
		/// </summary>
		/// <returns>The serialized settings</returns>
		[SuppressMessage("Design", "CA1062:Validate arguments of public methods", MessageId = "System.Xml.Serialization.XmlSerializationWriter.Write(System.Object,System.String,System.String,System.Boolean)",
			Justification = "Source is not nullable")]
		[SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
		public XElement SaveSettings()
		{
			try
			{
				return this.SerializeToXElement();
			}
			finally
			{
				EventArgs.Empty.Raise(this, ref SettingsUpdated);
			}
		}

		/// <summary>
		/// Restores the settings from a serialized set of settings.
		/// </summary>
		/// <param name="savedSettings">The saved settings.</param>
		[SuppressMessage("Design", "CA1062:Validate arguments of public methods", MessageId = "0",
			Justification = "Deserialized object is not nullable")]
		[SuppressMessage("Design", "CA1062:Validate arguments of public methods", MessageId = "savedSettings",
			Justification = "Guaranteed to not be null by preceeding null check.")]
		[SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
		public void RestoreSettings(XElement savedSettings)
		{
			var loadedSettings = savedSettings.DeserializeFromXElement<ConfigurationSettings>();
			Name = loadedSettings.Name;
			Item = null;
			loadedSettings.Items.ToList().ForEach(x => this.AddItem((ConfigurationSetting)x.Clone()));

			EventArgs.Empty.Raise(this, ref SettingsUpdated);
		}

		/// <summary>
		/// Restores the settings from a serialized set of settings.
		/// </summary>
		/// <param name="savedSettings">The saved settings.</param>
		/// <param name="settingsName">The name of this settings instance.</param>
		public void RestoreSettings(ConfigurationSetting[] savedSettings, string settingsName)
		{
			Name = settingsName;
			Item = null;

			foreach (var configurationSetting in savedSettings)
			{
				this.AddItem(configurationSetting);
			}

			EventArgs.Empty.Raise(this, ref SettingsUpdated);
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <returns>
		/// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
		/// </returns>
		/// <param name="other">An object to compare with this object.</param>
		public bool Equals(ConfigurationSettings other)
		{
			other.AssertNotNull(nameof(other));
			return Items.OrderBy(x => x.Name).SequenceEqual(other.Items?.OrderBy(x => x.Name));
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((ConfigurationSettings)obj);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			return Items.Count();
		}
	}
}
