/*
 * Holds a CSV table as the parameter's string data and rewrites one cell in place. SetCellData
 * parses the whole text with TextFieldParser and replaces one field on the target line. It then
 * re-serialises every row through JoinCsvFields and only afterwards assigns the new text to Data.
 * Parse failures are rethrown with table-specific messages.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Microsoft.VisualBasic.FileIO;
using System;
using System.IO;
using System.Text;
namespace DortaTor.Csa.Evaluation.Devices.Parameters {
  public class CsvParameter : VirtualParameter<string> {
    public CsvParameter( string name, string uniqueId, string defaultData) :
        this( name, uniqueId, defaultData, new EmptyValidator<string>()) {
    } // CsvParameter

    public CsvParameter( string name, string uniqueId, string defaultData, Widgets widget) :
        this( name, uniqueId, defaultData, new EmptyValidator<string>(), widget) {
    } // CsvParameter

    /// <summary>
    /// Without an explicit widget, the parameter is shown with Widgets.CheckBox.
    /// </summary>
    public CsvParameter( string name, string uniqueId, string defaultData, IValidator<string> validator) :
        this( name, uniqueId, defaultData, validator, Widgets.CheckBox) {
    } // CsvParameter

    public CsvParameter( string name, string uniqueId, string defaultData, IValidator<string> validator, Widgets widget) :
        base( name, string.Empty, uniqueId, defaultData, validator, widget) {
    } // CsvParameter

    public void SetCellData<T>( int columnIndex, int rowNumber, T data) {
      rowNumber++;
      if( rowNumber <= 1) {
        throw new NotSupportedException("Cannot modify column headers, row number must be greater than 1!");
      }

      var strBuilder = new StringBuilder();
      using( TextFieldParser textFieldParser = new TextFieldParser(new StringReader( this.Data))) {
        textFieldParser.SetDelimiters(",");
        textFieldParser.TextFieldType = FieldType.Delimited;
        try {
          while( !textFieldParser.EndOfData) {
            // LineNumber is the line the next ReadFields call will read, so it is checked before
            // reading. A row number past the last line matches nothing, and the text is only
            // re-serialised.
            if( textFieldParser.LineNumber == rowNumber) {
              string[] fields = textFieldParser.ReadFields();

              // A columnIndex past the end of this row raises IndexOutOfRangeException, which is
              // reported below as InvalidOperationException. A null data value throws from
              // ToString and is not caught here.
              fields[columnIndex] = data.ToString();

              // Every row, edited or not, is rebuilt with JoinCsvFields and ends with a line
              // break. The quoting and line endings of untouched rows may therefore change too.
              strBuilder.AppendLine(JoinCsvFields(fields));
            } else {
              string[] fields = textFieldParser.ReadFields();
              strBuilder.AppendLine(JoinCsvFields(fields));
            }
          } // while

          // Data is replaced only after every line has parsed, so a failure leaves the table text
          // unchanged.
          this.Data = strBuilder.ToString();
        } catch( IndexOutOfRangeException e) {
          throw new InvalidOperationException("Table could not be created, index out of range detected, ensure that the csv string format is correct!", e);
        } catch( MalformedLineException e) {
          throw new InvalidOperationException("Table could not be created, error occured parsing the csv string!", e);
        } catch( IOException e) {
          throw new IOException("Table could not be created, file IO error occurred!", e);
        } catch( OutOfMemoryException e) {
          throw new OutOfMemoryException("Table could not be created, out of memory exception occured reading table data stream!", e);
        }
      }
    } // SetCellData

    /// <summary>
    /// Quotes a field only when it contains a comma, a double quote, a carriage return or a line
    /// feed, and doubles the quotes inside it. For example, a,"b" becomes "a,""b""" while plain
    /// text passes through. Null fields are written as empty.
    /// </summary>
    private static string JoinCsvFields( string[] fields) {
      var quoted = new string[fields.Length];
      for( int i = 0; i < fields.Length; i++) {
        string field = fields[i] ?? string.Empty;
        quoted[i] = field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0
          ? "\"" + field.Replace("\"", "\"\"") + "\""
          : field;
      }
      return string.Join(",", quoted);
    } // JoinCsvFields

  } // CsvParameter

} // DortaTor.Csa.Evaluation.Devices.Parameters
