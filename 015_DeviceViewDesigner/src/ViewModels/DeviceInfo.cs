/*
 * Describes a plugin device for the designer. It is built from an extension and reads the
 * sub-device entries in that extension's configuration XML into SubDeviceInfo children. Later it
 * binds those children to a live device by matching names, and any sub-device entry can walk back
 * to its root through PluginDeviceInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Schemas;
using DortaTor.Csa.Plugins.Extensions;

namespace DeviceViewDesigner.ViewModels
{
	public class DeviceInfo
	{
		private readonly List<SubDeviceInfo> subDeviceInfo = new List<SubDeviceInfo>();
		private IDevice device;

		public DeviceInfo()
		{
			this.Service = typeof(object);
			// Placeholder used when no extension is chosen, so Service and the names are not null.
			this.Name = this.ExtensionId = "(none)";
		}

		public DeviceInfo(Extension extension)
		{
			// Make sure the given extension is not null.
			extension.AssertNotNull("extension");

			// Set various properties using the given extension.
			Service = extension.Service;
			Name = ExtensionId = extension.ExtensionId;

			// Create sub devices.
			CreateSubDevices(extension.ExtensionConfiguration.Element);
		}
        
        public Type Service { get; set; }

		public string Name { get; internal set; }

		public string ExtensionId { get; protected set; }

		public string Tooltip { get; internal set; }

		public IEnumerable<SubDeviceInfo> SubDeviceInfo
		{
			get { return this.subDeviceInfo; }
		}

		internal IDevice Device
		{
			get { return this.device; }
			set
			{
				this.device = value;
				foreach (var info in this.subDeviceInfo)
				{
					// Each sub-device takes the first ISubDeviceNode child with the same name, or
					// null if none matches or the device is cleared.
					info.Device = (this.device == null ? null : this.device.ChildDevices.OfType<ISubDeviceNode>().FirstOrDefault(x => x.Name == info.Name));
				}
			}
		}

		internal DeviceInfo PluginDeviceInfo
		{
			get
			{
				var info = this;
				// Follows Parent links until it reaches an entry that is not a SubDeviceInfo,
				// which is the owning plugin entry.
				while (info is SubDeviceInfo)
				{
					info = ((SubDeviceInfo)info).Parent;
				}
				return info;
			}
		}

		public virtual string GetComponentName()
		{
			return this.PluginDeviceInfo.Name;
		}

		protected void CreateSubDevices(XElement element)
		{
			if (element != null)
			{
				// A null configuration element leaves the sub-device list empty.
				var elements = element.XPathSelectElements("subdevice:SubDevices/subdevice:Device", Namespaces.NamespaceManger);
				foreach (var e in elements)
				{
					this.subDeviceInfo.Add(new SubDeviceInfo(this, e.AttributeValue("Name", string.Empty), e));
				}
			}
		}
	}
}
