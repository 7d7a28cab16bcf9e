using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;
using System;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Chips
{
	/// <summary>
	/// Defines an extension point for a chip.
	/// </summary>
	/// <seealso cref="DortaTor.Csa.Plugins.Extensions.ExtensionPoint" />
	/// <seealso cref="DortaTor.Csa.Evaluation.Chips.IChipFactory" />
	/// <created>2017-11-21</created>
	/// <changed>2017-11-29</changed>
	public class ChipExtensionPoint : ExtensionPoint, IChipFactory
	{
		private IGenericFactory factory;
		private IDeviceBlockFactory blockFactory;
		private IRegisterControllerFactory regFactory;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChipExtensionPoint" /> class.
		/// </summary>
		/// <param name="factory">The factory for the chip extension point</param>
		/// <param name="blockFactory">The device block factory to be used for the chip memory</param>
		/// <param name="registerControllerFactory"> device register controller factory </param>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-29</changed>
		public ChipExtensionPoint(IGenericFactory factory, IDeviceBlockFactory blockFactory, IRegisterControllerFactory registerControllerFactory)
			: base(typeof(ChipBase))
		{
			this.factory = factory;
			this.blockFactory = blockFactory;
			this.regFactory = registerControllerFactory;
			// Both serializers are set up when the extension point is built, before any chip is
			// created, so memory chips can load their space and page files.
			StandardMemoryChip.InitSerializer();
			YodaMemoryMapFactory.InitSerializer();
		}

		/// <summary>
		/// Gets the chip.
		/// </summary>
		/// <param name="componentId">The chip identifier.</param>
		/// <returns></returns>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-29</changed>
		public ChipBase GetChip(string componentId)
		{
			ChipBase chip = null;
			Extension extension;

			// An unknown component id leaves chip null, so callers must handle a null result. A chip's own id
			// (Info.ComponentId, which a session saves) is the last part of its extension id, after the plug-in id.
			if (TryGetExtension(componentId, out extension) || (extension = this.Extensions.FirstOrDefault(e => e.ExtensionId.EndsWithOrdinal("." + componentId, true))) != null)
			{
				chip = this.factory.GetById<ChipBase>(extension.ExtensionId);
				chip.SourcePlugin = extension.SourcePlugin;
				// Only standard memory chips get files, write strobe setting and factories; other
				// chips pass straight on to configuration processing.
				if (chip is StandardMemoryChip stdChip)
				{
					var spaceFileName = extension.ExtensionConfiguration?.Element?.Attribute(XName.Get("SpaceFile"))?.Value;
					var pageFileName = extension.ExtensionConfiguration?.Element?.Attribute(XName.Get("PageFile"))?.Value;
					// A missing configuration or attribute falls back to false.
					var writeStrobeAccess = extension.ExtensionConfiguration?.Element?.AttributeValue("WriteStrobeAccess", false) ?? false;
					if (stdChip.MemoryMap is IWriteStrobeBehaviour)
					{
						(stdChip.MemoryMap as IWriteStrobeBehaviour).WriteStrobeAccess = writeStrobeAccess;
					}
					// A missing SpaceFile or PageFile attribute keeps the chip's own default file
					// name.
					stdChip.SpaceFilename = spaceFileName ?? stdChip.SpaceFilename;
					stdChip.PageFilename = pageFileName ?? stdChip.PageFilename;
					// The map is keyed by the last dot-separated part of the id, so "a.b.c" gives
					// "c"; an id without dots is used whole.
					stdChip.InitializeMemoryMap(componentId.Split('.').LastOrDefault());
					stdChip.DeviceBlockFactory = this.blockFactory;
					stdChip.RegisterControllerFactory = this.regFactory;
				}

				// This runs after memory map setup, so the processor already sees an initialized
				// map.
				if (chip is IExtensionConfigurationProcessor processor)
				{
					processor.ProcessExtensionConfiguration(extension.ExtensionConfiguration);
				}
			}

			return chip;
		}

		/// <summary>
		/// Releases the specified chip.
		/// </summary>
		/// <param name="chip">The <see cref="IChip{T}" /> to release.</param>
		/// <created>2017-09-07</created>
		/// <changed>2017-09-07</changed>
		public void Release(ChipBase chip)
		{
			this.factory.Release<ChipBase>(chip);
		}

		/// <summary>
		/// Processes the extension.
		/// </summary>
		/// <param name="extension">The extension.</param>
		/// <created>2017-09-07</created>
		/// <changed>2017-09-07</changed>
		protected override void DoProcess(Extension extension)
		{
		}

		/// <summary>
		/// Removes the extension.
		/// </summary>
		/// <param name="extension">The extension.</param>
		/// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
		/// <created>2017-09-07</created>
		/// <changed>2017-09-07</changed>
		protected override bool DoRemoveExtension(Extension extension)
		{
			// Removal always succeeds, because chips are created on demand and not cached here.
			return true;
		}
	}
}
