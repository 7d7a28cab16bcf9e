/*
 * Builds readable identifiers for memory-map elements and writes parse errors and warnings for a
 * YodaMemoryMapFactorySupport. Each public FormatIdentifier overload passes a type label and a
 * list of candidate names to the private FormatIdentifier, which keeps the first one that is not
 * null or empty. The logging methods all end in Log, which builds one line of text and hands it to
 * the support object's DoLog. TryConvertYodaToDecimal wraps YodaValueConverter so that a bad value
 * gives false plus an optional log entry instead of an exception.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
	public static class YodaExtensions
	{
		/// <summary>
		/// The fallback order is Name, then UID, then oldUid. When a memory map is given, the
		/// register list is searched by oldUid rather than element.UID, and Take(1) makes sure at
		/// most one " in register &lt;address&gt;" suffix is added, taken from the first match.
		/// </summary>
		public static String FormatIdentifier( this ModuleMemoryMapBitField element, String oldUid = null, ModuleMemoryMap memoryMap = null )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			var id = FormatIdentifier( "BitField", element.Name, element.UID, oldUid );
			if( memoryMap != null )
			{
				var regMaps = memoryMap.RegisterMaps;
				if( regMaps != null )
				{
					// A RegisterMaps collection that is present but holds no register with a
					// matching BFUID leaves id unchanged.
					regMaps.SelectMany( rm => rm.Registers )
						.Where( r => r.BitFieldRefs.Any( bf => bf.BFUID == oldUid ) )
						.Take( 1 )
						.ForEach( r => id += " in register " + r.Address );
				}
			}
			return id;
		}

		public static String FormatIdentifier( this ModuleMemoryMapBitFieldEnumElement element )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			return FormatIdentifier( "EnumElement", element.Name, element.UID );
		}

		public static string FormatIdentifier( this ModulePageMask element )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			return FormatIdentifier( "PageMask", element.SWName, element.UID );
		}

		public static String FormatIdentifier( this ModuleMemoryMapRegisterMap element )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			// For a map with an empty SWName, the Address is used, so "RegisterMap" with SWName ""
			// and Address "0x100" gives RegisterMap["0x100"].
			return FormatIdentifier( "RegisterMap", element.SWName, element.Address, element.UID );
		}

		public static String FormatIdentifier( this ModuleMemoryMapRegisterMapRegister element )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			return FormatIdentifier( "Register", element.SWName, element.Address, element.UID );
		}

		public static String FormatIdentifier( this ModuleMemoryMapRegisterMapRegisterBitFieldRef element )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			return FormatIdentifier( "BitFieldRef", element.BFUID, element.UID );
		}

		public static String FormatIdentifier( this ModuleFunctionalGroup element )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			return FormatIdentifier( "FunctionalGroup", element.SWName, element.UID, element.Name );
		}


		public static String FormatIdentifier( this ExclusivePagedItem element )
		{
			ValidationExtensions.AssertNotNull( element, "element" );
			return FormatIdentifier( "ExclusivePagedItem", element.Name );
		}


		/// <summary>
		/// Only the exception's Message goes into the support log; the full exception, including
		/// its stack trace, goes to the trace log.
		/// </summary>
		internal static void LogError( this YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, String moduleFileName, String elementId, Exception exception, String badElement = null, String badValue = null )
		{
			LogError( yodaMemoryMapFactorySupport, moduleFileName, elementId, exception.Message, badElement, badValue );
			TraceLogger.WriteLine( String.Format( "Yoda parsing exception: {0}", exception ) );
		}

		internal static void LogError( this YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, String moduleFileName, String elementId, String message, String badElement = null, String badValue = null )
		{
			Log( yodaMemoryMapFactorySupport, moduleFileName, elementId, message, badElement, badValue );
		}

		/// <summary>
		/// The text is built by the same Log call that LogError uses, so nothing in the message
		/// itself marks it as a warning.
		/// </summary>
		internal static void LogWarning( this YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, String moduleFileName, String elementId, String message, String badElement = null, String badValue = null )
		{
			Log( yodaMemoryMapFactorySupport, moduleFileName, elementId, message, badElement, badValue );
		}

		internal static void Log( YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, String moduleFileName, String elementId, String message, String badElement = null, String badValue = null )
		{
			// CRLF pairs become spaces so that a multi-line message still forms a single log line.
			String logMessage = "Yoda File='" + moduleFileName + "' " + elementId + ": " + message.Replace( "\r\n", " " );
			if( !String.IsNullOrEmpty( badElement ) )
			{
				// A null badValue is shown without quotes so that it can be told apart from an
				// empty string, for example " (Width=null)" against " (Width="")".
				logMessage += ( badValue == null ) ? " (" + badElement + "=null)" : " (" + badElement + "=\"" + badValue + "\")";
			}

			yodaMemoryMapFactorySupport.DoLog( logMessage );
		}


		internal static Boolean TryConvertYodaToDecimal( this YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, String moduleFileName, String strValue, String elementId, String fieldName, out Int32 value )
		{
			return TryConvertYodaToDecimal( yodaMemoryMapFactorySupport, moduleFileName, strValue, elementId, fieldName, true, out value );
		}

		/// <summary>
		/// On failure value stays 0 and false is returned. Only ArgumentException and
		/// OverflowException are caught, so any other exception from the converter reaches the
		/// caller.
		/// </summary>
		internal static Boolean TryConvertYodaToDecimal( this YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, String moduleFileName, String strValue, String elementId, String fieldName, Boolean logErrors, out Int32 value )
		{
			value = 0;
			try
			{
				value = YodaValueConverter.ConvertYodaValueToDecimal( strValue, fieldName );
				return true;
			}
			catch( Exception ex ) when( ( ex is ArgumentException ) || ( ex is OverflowException ) )
			{
				if( logErrors )
				{
					yodaMemoryMapFactorySupport.LogError( moduleFileName, elementId, ex );
				}
			}

			return false;
		}

		static String FormatIdentifier( String elementName, params String[] possibleIdentifiers )
		{
			// If every candidate is null or empty, FirstOrDefault returns null and the result is
			// the label followed by empty quotes, for example BitField[""].
			return elementName + "[\"" + possibleIdentifiers.FirstOrDefault( i => !String.IsNullOrEmpty( i ) ) + "\"]";
		}
	}
}
