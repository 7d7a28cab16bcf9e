/*
 * Loads a YODA memory map from a module XML file and an optional page-selector XML file, then
 * turns them into an IMemoryMap. CreateMemoryMap works out the page file path and starts both
 * deserializations together. Errors during loading are recorded through
 * LoadPluginValidationProvider, and the result is left null rather than thrown. The two results
 * then go to GenerateSupportAndProcess, which builds a YodaMemoryMapFactorySupport and asks it to
 * process the map. The XmlSerializer instances are static and are created on first use by
 * InitSerializer.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
	/// <summary>The factory class for the YODA Memory Map plug-in</summary>
	public class YodaMemoryMapFactory : IMemoryMapFactory
	{
		static XmlSerializer pageSerializer;
		static XmlSerializer moduleSerializer;

		public static void InitSerializer()
		{
			if( moduleSerializer == null )
			{
				moduleSerializer = new XmlSerializer( typeof( Module ) );
			}
			if( pageSerializer == null )
			{
				pageSerializer = new XmlSerializer( typeof( PageSelectors ) );
			}
		}

		/// <summary>Loads the Yoda Memory Map given the XML filenames</summary>
		public IMemoryMap CreateMemoryMap( String filePath, String pageFileName )
		{
			return CreateMemoryMap( "unknown", filePath, pageFileName );
		}

		/// <summary>Loads the Yoda Memory Map given the XML filenames</summary>
		public IMemoryMap CreateMemoryMap( String pluginId, String filePath, String pageFileName )
		{
			PageSelectors pageSelectors = null;
			Module module = null;

			InitSerializer();
			// With no page file name given, the page file is derived from the module file:
			// "maps\dev.xml" gives "maps\dev.pag.xml" in the same directory.
			String pagesFileName = ( !String.IsNullOrEmpty( pageFileName ) ) ? pageFileName : Path.GetFileNameWithoutExtension( filePath ) + ".pag.xml";
			String directoryName = Path.GetDirectoryName( filePath ) ?? string.Empty;
			String pageFilePath = Path.Combine( directoryName, pagesFileName );
			// Each action writes its out result into a captured local, so pageSelectors and module
			// are read only after RunAllActionsParallel returns. Either one can still be null if
			// loading failed.
			new Action[] {
				() => DeserializePageSelectors( pluginId, pageFileName, pageFilePath, out pageSelectors ),
				() => DeserializeModule( pluginId, filePath, out module )
			}.RunAllActionsParallel();

			YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport;
			IMemoryMap memoryMap;

			GenerateSupportAndProcess( pluginId, filePath, module, pageSelectors, out yodaMemoryMapFactorySupport, out memoryMap );
			// A missing page file only matters here, once processing shows the module uses page
			// groups.
			if( yodaMemoryMapFactorySupport.ContainsPageGroups && ( pageSelectors == null ) )
			{
				LoadPluginValidationProvider.AddMessage( pluginId, ValidationMessageType.Warning, ValidationMessageCode.MissingPageGroupFile, "Missing page group file" + pageFileName + ". Some features of the memory map may be disabled." );
			}

			return memoryMap;
		}

		internal virtual void GenerateSupportAndProcess( string pluginId, string filePath, Module module, PageSelectors pageSelectors, out YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, out IMemoryMap memoryMap )
		{
			yodaMemoryMapFactorySupport = new YodaMemoryMapFactorySupport( pluginId, Path.GetFileName( filePath ), module, pageSelectors );
			memoryMap = yodaMemoryMapFactorySupport.ProcessYodaMemoryMap();
		}

		private Object Deserialize( XmlSerializer xmlSerializer, String path )
		{
			// This check runs before the try, so whatever it throws is not wrapped. Any failure
			// while reading or deserializing becomes a SerializationException whose message names
			// the path.
			path.AssertFileExists( "path" );
			try
			{
				using( XmlReader xmlReader = XmlReader.Create( path ) )
				{
					return xmlSerializer.Deserialize( xmlReader );
				}
			}
			catch( Exception ex )
			{
				var serializationMessage = "Error reading file " + path + ":\r\n" + ex.Message;
				TraceLogger.WriteLine( ex.ToString() );
				throw new SerializationException( serializationMessage, ex );
			}
		}

		private void DeserializePageSelectors( string pluginId, string pageFileName, string pageFilePath, out PageSelectors pageSelectors )
		{
			pageSelectors = null;
			try
			{
				pageSelectors = this.Deserialize( pageSerializer, pageFilePath ) as PageSelectors;
			}
			catch( FileNotFoundException )
			{
				// A missing page file is reported only when a name was given explicitly. A missing
				// page file under the derived default name is silent at this point.
				if( !String.IsNullOrEmpty( pageFileName ) )
				{
					LoadPluginValidationProvider.AddMessage( pluginId, ValidationMessageType.Error, ValidationMessageCode.MissingFile, "Page file " + pageFilePath + " does not exist" );
				}
			}
			catch( SerializationException ex )
			{
				LoadPluginValidationProvider.AddMessage( pluginId, ValidationMessageType.Error, ValidationMessageCode.FileReadError, "Error reading page file " + pageFilePath, ex );
			}
		}

		private void DeserializeModule( string pluginId, string filePath, out Module module )
		{
			module = null;
			try
			{
				module = this.Deserialize( moduleSerializer, filePath ) as Module;
			}
			catch( FileNotFoundException )
			{
				// Unlike the page file, a missing module file is always an error; module stays
				// null and is still passed on for processing.
				LoadPluginValidationProvider.AddMessage( pluginId, ValidationMessageType.Error, ValidationMessageCode.MissingFile, "Memory map file " + filePath + " does not exist" );
			}
			catch( SerializationException ex )
			{
				LoadPluginValidationProvider.AddMessage( pluginId, ValidationMessageType.Error, ValidationMessageCode.FileReadError, "Error reading memory map file " + filePath, ex );
			}
		}
	}
}
