using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DortaTor.Csa.Settings
{
	/// <summary>
	/// A collection of <see cref="ConfigurationSettings"/> elements.
	/// </summary>
	[Serializable]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true, Namespace = "DortaTor/Csa/Settings.xsd")]
	[XmlRoot(Namespace = "DortaTor/Csa/Settings.xsd", IsNullable = false)]
	public class Configuration
	{
		private ConfigurationSettings[] settingsField;

		/// <summary>
		/// Gets or sets the array of <see cref="ConfigurationSettings"/> elements.
		/// </summary>
		[XmlElement("Settings")]
		public ConfigurationSettings[] Settings
		{
			get { return settingsField; }
			set { settingsField = value; }
		}
	}
}
