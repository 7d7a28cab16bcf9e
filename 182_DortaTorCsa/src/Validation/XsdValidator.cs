/*
 * Validates XML files against schemas registered through AddSchema, gathering error and warning
 * messages from ValidationEventHandler into two lists. IsValid and ReadAndValidate open the file
 * and reset both lists. They attach the handler to the shared XmlReaderSettings for the duration
 * of one read and report success only when both lists are empty. Clone returns a new instance with
 * cloned settings and copies of the current messages.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Validation
{
	public class XsdValidator
	{
		#region Variables
		List<string> errors = new List<string>();
		List<string> warnings = new List<string>();
		FileStreamProvider fileProvider = new FileStreamProvider();
		XmlReaderSettings settings = new XmlReaderSettings {ValidationType = ValidationType.Schema};
		#endregion

		#region Properties
		public IEnumerable<string> Errors { get { return errors; } }

		public IEnumerable<string> Warnings { get { return warnings; } }
		#endregion

		#region Methods
		public bool AddSchema(string schemaFileLocation)
		{
			// An empty or missing path returns false without reading anything or touching the
			// message lists.
			if (string.IsNullOrEmpty(schemaFileLocation) || ! File.Exists(schemaFileLocation))
			{
				return false;
			}

			XmlSchema schema;
			using (var fin = fileProvider.CreateStream(schemaFileLocation, FileStreamParameters.DefaultRead))
			{
				schema = XmlSchema.Read(fin, new ValidationEventHandler(ValidationEventHandler));
			}
			// The lists are not reset here, so messages left from an earlier call also make this
			// return false until Clear runs.
			var success = ! Errors.Any() && ! Warnings.Any();
			if (success)
			{
				schema = schema.IncludeCameleons(Path.GetDirectoryName(schemaFileLocation));
				settings.Schemas.Add(schema);
			}
			return success;
		}

		public bool IsValid(string xmlLocation)
		{
			using(var fin = fileProvider.CreateStream(xmlLocation, FileStreamParameters.DefaultRead))
			{
				try
				{
					return this.IsValid(fin);
				}
				catch (System.Exception ex)
				{
					// Exceptions for which RequiresThrow holds propagate; any other is logged, and
					// the method falls through to return false.
					if (ex.RequiresThrow()) throw;
					TraceLogger.WriteLine("Error while validating file: {0}\r\n\t{1}", xmlLocation, ex);
				}
			}
			return false;			
		}
		public bool ReadAndValidate(string xmlLocation, out XElement element)
		{
			using (var fin = fileProvider.CreateStream(xmlLocation, FileStreamParameters.DefaultRead))
			{
				return this.DoReadAndValidate(fin, out element);
			}
		}

		public XsdValidator Clone()
		{
			// The object initializer replaces the default settings with a clone of these, which
			// carries the schemas added so far.
			var clone = new XsdValidator {settings = this.settings.Clone()};
			clone.errors.AddRange(errors);
			clone.warnings.AddRange(warnings);
			return clone;
		}

		public void Clear()
		{
			errors.Clear();
			warnings.Clear();
		}
		#endregion

		#region Helper Methods
		bool IsValid(Stream xmlStream)
		{
			// New lists replace the old ones, so a reference previously obtained from Errors or
			// Warnings keeps the earlier messages.
			errors = new List<string>();
			warnings = new List<string>();

			try
			{
				// The handler is removed in finally, so repeated validations do not stack handlers
				// on the shared settings.
				settings.ValidationEventHandler += ValidationEventHandler;
				var xml = XmlReader.Create(xmlStream, this.settings);
				try
				{
					while (xml.Read()) ;
				}
				catch (XmlException ex)
				{
					// Malformed XML arrives as an XmlException rather than through the handler; it
					// is recorded, and the method returns false instead of throwing.
					errors.Add(ex.Message);
				}
				return ! Errors.Any() && ! Warnings.Any();
			}
			finally
			{
				settings.ValidationEventHandler -= ValidationEventHandler;
			}
		}

		private bool DoReadAndValidate(Stream xmlStream, out XElement element)
		{
			element = null;
			errors = new List<string>();
			warnings = new List<string>();
			try
			{
				settings.ValidationEventHandler += ValidationEventHandler;
				var xml = XmlReader.Create(xmlStream, this.settings);
				try
				{
					element = XElement.Load(xml);
				}
				catch (XmlException ex)
				{
					// Unlike IsValid, the parse failure is recorded and then rethrown to the
					// caller.
					errors.Add(ex.Message);
					throw;
				}
				// The element stays loaded even when messages were recorded, so a caller can
				// receive a non-null element with a false result.
				return ! Errors.Any() && ! Warnings.Any();
			}
			finally
			{
				settings.ValidationEventHandler -= ValidationEventHandler;
			}
		}

		private void ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			var lineInfo = sender as IXmlLineInfo;
			var line = lineInfo != null ? " @line:" + lineInfo.LineNumber : string.Empty;
			switch (e.Severity)
			{
				case XmlSeverityType.Error:
					this.errors.Add(e.Message + line);
					break;
				case XmlSeverityType.Warning:
					this.warnings.Add(e.Message + line);
					break;
			}
		}
		#endregion
	}
}
