/*
 * Helpers for looking up device parameters by id, reading enumeration and unit metadata from their
 * validators, and copying values from a parameter collection into wizard step parameters. Each
 * lookup expands the id into three candidates: the plain id, then the id behind the virtual
 * prefix, then behind the vector prefix. The earliest candidate that hits wins. A collection is
 * searched through its TryGetParameter lookup, with a linear scan added when case is ignored; any
 * other sequence is scanned linearly. UpdateParameterData picks the generic type from the
 * parameter's DataType and copies data only when the matching parameter has the same name and
 * units.
 */
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
namespace DortaTor.Csa.Evaluation.Devices.Parameters {
  public static class DeviceParameterExtensions {
    /// <summary>
    /// GetPossibleIds prepends these prefixes to a base id, and BaseId removes them again.
    /// </summary>
    public const string VirtualPrefix = "virtual-parameter-";
    public const string VectorPrefix = "vector-parameter-";

    public static CsvTable GetCsvTable( this CsvParameter parameter) {
      parameter.AssertNotNull("parameter");
      return new CsvTable( parameter.Data);
    } // GetCsvTable

    public static string BaseId( this IDeviceParameter parameter) {
      parameter.AssertNotNull("parameter");

      var id = parameter.UniqueId;

      // The virtual prefix is checked before the vector prefix. So
      // "virtual-parameter-vector-parameter-gain" yields "gain", while
      // "vector-parameter-virtual-parameter-gain" yields "virtual-parameter-gain".
      if( id.StartsWithOrdinal( DeviceParameterExtensions.VirtualPrefix, true)) {
        id = id.Remove( 0, DeviceParameterExtensions.VirtualPrefix.Length);
      }

      if( id.StartsWithOrdinal( DeviceParameterExtensions.VectorPrefix, true)) {
        id = id.Remove( 0, DeviceParameterExtensions.VectorPrefix.Length);
      }

      return id;
    } // BaseId

    public static IEnumerable<string> GetEnumDisplayValues( this IDeviceParameter parameter) {
      ExceptionHelpers.AssertParameterNotNull( parameter, "parameter");
      // Both enum helpers return an array of the validator's element keys or values built at call
      // time. They return an empty array when the validator is not an IEnumValidator.
      return parameter.Validator is IEnumValidator enumeration
          ? enumeration.Elements.Select( e => e.Key).ToArray()
          : new string[] { };
    } // GetEnumDisplayValues

    public static IEnumerable<object> GetEnumValues( this IDeviceParameter parameter) {
      ExceptionHelpers.AssertParameterNotNull( parameter, "parameter");
      return parameter.Validator is IEnumValidator enumeration
          ? enumeration.Elements.Select( e => e.Value).ToArray()
          : new object[] { };
    } // GetEnumValues

    public static IEnumerable<object> GetEnumValues( this IDeviceParameter parameter, Type target) {
      ExceptionHelpers.AssertParameterNotNull( parameter, "parameter");
      ExceptionHelpers.AssertParameterNotNull( target, "target");

      // Each value goes through Convert.ChangeType, which throws if an element cannot be converted
      // to the target type.
      return parameter.Validator is IEnumValidator enumeration
          ? enumeration.Elements.Select( e => Convert.ChangeType( e.Value, target)).ToArray()
          : new object[] { };
    } // GetEnumValues

    public static IDeviceParameter FindParameter( this IEnumerable<IDeviceParameter> parameters, string id) {
      return parameters.FindParameter( id, false);
    } // FindParameter

    public static IDeviceParameter FindParameter( this IEnumerable<IDeviceParameter> parameters, string id, bool ignoreCase) {
      parameters.AssertNotNull("parameters");

      // A collection uses its keyed lookup. Any other sequence is scanned linearly, comparing
      // ordinally or ignoring case as requested.
      return parameters is IDeviceParameterCollection paramCollection
          ? paramCollection.FindParameter( id, ignoreCase)
          : parameters.FindParameters( ignoreCase, id.GetPossibleIds()).FirstOrDefault();
    } // FindParameter

    public static IDeviceParameter FindParameter( this IDeviceParameterCollection parameters, string id, bool ignoreCase = false) {
      parameters.AssertNotNull("parameters");
      // The filter accepts every parameter, so only the id candidates decide the match.
      return parameters.FindParameters( p => true, ignoreCase, id.GetPossibleIds()).FirstOrDefault();
    } // FindParameter

    public static IDeviceParameter<T> FindParameter<T>( this IDeviceParameterCollection parameters, string id, bool ignoreCase = false) {
      parameters.AssertNotNull("parameters");
      // OfType drops candidates of another type and moves on to the next one. A plain id bound to
      // a different type therefore does not hide a prefixed id of type T.
      return parameters
        .FindParameters( p => true, ignoreCase, id.GetPossibleIds())
        .OfType<IDeviceParameter<T>>()
        .FirstOrDefault();
    } // FindParameter

    public static VirtualParameter<T> FindVirtualParameter<T>( this IDeviceParameterCollection parameters,
                                                                 string id,
                                                                 bool ignoreCase = false) where T : IEquatable<T> {
      parameters.AssertNotNull("parameters");
      return parameters
          .FindParameters( p => true, ignoreCase, id.GetPossibleIds())
          .OfType<VirtualParameter<T>>()
          .FirstOrDefault();
    } // FindVirtualParameter

    public static IDeviceParameter<T> FindParameter<T>( this IEnumerable<IDeviceParameter> parameters,
                                                          string id,
                                                          bool ignoreCase = false) {
      parameters.AssertNotNull("parameters");

      // Same dispatch as the untyped overload: a collection goes through its keyed lookup,
      // anything else through the linear scan.
      if( parameters is IDeviceParameterCollection paramCollection) {
        return paramCollection.FindParameter<T>( id, ignoreCase);
      } else {
        return parameters.FindParameters( ignoreCase, id.GetPossibleIds())
            .OfType<IDeviceParameter<T>>()
            .FirstOrDefault();
      }
    } // FindParameter

    public static VirtualParameter<T> FindVirtualParameter<T>( this IEnumerable<IDeviceParameter> parameters,
                                                                 string id,
                                                                 bool ignoreCase = false) where T : IEquatable<T> {
      parameters.AssertNotNull("parameters");

      if( parameters is IDeviceParameterCollection paramCollection) {
        return paramCollection.FindVirtualParameter<T>( id, ignoreCase);
      } else {
        return parameters
            .FindParameters( ignoreCase, id.GetPossibleIds())
            .OfType<VirtualParameter<T>>()
            .FirstOrDefault();
      }
    } // FindVirtualParameter

    public static string GetUnitsAsString<T>( this IDeviceParameter parameter) where T : IComparable<T> {
      parameter.AssertNotNull("parameter");

      // Units are read only from a validator of exactly RangeValidator<T>. Any other validator
      // gives an empty string.
      if( !(parameter.Validator is RangeValidator<T> rangeValidator)) {
        return string.Empty;
      }

      // The prefix is left out when it is NA or NotAssigned, and the units when they are None.
      // Otherwise the SI prefix text comes first, followed by the unit abbreviation.
      var prefix = (rangeValidator.Prefix == Prefixes.NA
                    || rangeValidator.Prefix == Prefixes.NotAssigned)
          ? string.Empty
          : rangeValidator.Prefix.SiPrefix();

      var units = rangeValidator.Units == Units.None
          ? string.Empty
          : rangeValidator.Units.Abbreviation();

      return prefix + units;
    } // GetUnitsAsString

    /// <summary>
    /// Copies the value of the collection parameter with the same unique id into the wizard step's
    /// parameter. Returns true only when a copy happened.
    /// </summary>
    public static bool UpdateParameterData( this WizardStepParameterViewModel param,
                                             IDeviceParameterCollection paramColl) {
      IDeviceParameter deviceParameter = param.ParameterViewModel.Parameter;

      if( deviceParameter != null) {
        try {
          // DataType chooses the type argument. Only these seven types are handled; any other type
          // is recorded as a NotSupported validation error.
          if( deviceParameter.DataType == typeof(string)) {
            return TryUpdateDeviceParameter<string>( paramColl, deviceParameter);
          } else if( deviceParameter.DataType == typeof(byte)) {
            return TryUpdateDeviceParameter<byte>( paramColl, deviceParameter);
          } else if( deviceParameter.DataType == typeof(int)) {
            return TryUpdateDeviceParameter<int>( paramColl, deviceParameter);
          } else if( deviceParameter.DataType == typeof(double)) {
            return TryUpdateDeviceParameter<double>( paramColl, deviceParameter);
          } else if( deviceParameter.DataType == typeof(decimal)) {
            return TryUpdateDeviceParameter<decimal>( paramColl, deviceParameter);
          } else if( deviceParameter.DataType == typeof(BigInteger)) {
            return TryUpdateDeviceParameter<BigInteger>( paramColl, deviceParameter);
          } else if( deviceParameter.DataType == typeof(bool)) {
            return TryUpdateDeviceParameter<bool>( paramColl, deviceParameter);
          } else {
            param.Validation.AddError( param,
                                       deviceParameter.Name,
                                       ValidationMessageCode.NotSupported,
                                       $"Data type {deviceParameter.DataType} is not a valid data type for an IDeviceParameter.");
            return false;
          }
        } catch( InvalidOperationException e) {
          param.Validation.AddError( param,
                                     deviceParameter.Name,
                                     ValidationMessageCode.Exception,
                                     $"Error occured while trying to set data for IDeviceParameter {deviceParameter.Name}.");
          TraceLogger.WriteLine( "Error occured while trying to set data for IDeviceParameter {0}.\n Error: {1}", deviceParameter.UniqueId, e);
          return false;
        } // try..catch
      } else {
        // A step whose view model has no parameter is reported under the view model's parameter
        // name.
        param.Validation.AddError( param,
                                   param.ParameterViewModel.ParameterName,
                                   ValidationMessageCode.UnassignedProperty,
                                   $"Null device parameter detected for wizard step: {param.Step.Name}.");
        return false;
      }
    } // UpdateParameterData

    private static bool TryUpdateDeviceParameter<T>( IDeviceParameterCollection paramColl,
                                                      IDeviceParameter deviceParameter) where T : IComparable<T> {
      try {
        // Matching is by unique id, ignoring case, and by index; see GetDeviceParameter.
        var paramCol1 = paramColl.GetDeviceParameter<T>( deviceParameter);
        // When nothing matches, the method falls through and returns false.
        if( paramCol1 != null) {
          // The name comparison is ordinal and case-sensitive, unlike the id match. The cast on
          // the copy relies on DataType T meaning the parameter implements IDeviceParameter<T>.
          var isValid = AreUnitsEqual<T>( paramCol1, deviceParameter) && paramCol1.Name == deviceParameter.Name;
          // A mismatch returns false without adding a validation error.
          if( !isValid) {
            return false;
          }

          ((IDeviceParameter<T>) deviceParameter).Data = paramCol1.Data;
          return true;
        }
      } catch( InvalidOperationException e) {
        TraceLogger.WriteLine( "Error occured while trying to set data for IDeviceParameter {0}.\n Error: {1}", deviceParameter.UniqueId, e);
        return false;
      }

      return false;
    } // TryUpdateDeviceParameter

    private static bool AreUnitsEqual<T>( IDeviceParameter paramCol1,
                                          IDeviceParameter deviceParameter) where T : IComparable<T> {
      var range1 = (paramCol1.Validator as RangeValidator<T>);
      var range2 = (deviceParameter.Validator as RangeValidator<T>);

      // Units compare as nullable values. When neither side has a RangeValidator<T>, both are null
      // and count as equal; when only one side has one, they differ.
      return range1?.Units == range2?.Units;
    } // AreUnitsEqual

    /// <summary>
    /// Candidates are looked up in order, and nulls and filtered-out results are dropped. With
    /// ignoreCase, a linear case-insensitive scan of every parameter is appended. Evaluation is
    /// deferred, so for FirstOrDefault callers the scan runs only when no lookup hits, and a
    /// parameter found twice does no harm.
    /// </summary>
    private static IEnumerable<IDeviceParameter> FindParameters( this IDeviceParameterCollection parameters,
                                                                   Func<IDeviceParameter, bool> where,
                                                                   bool ignoreCase,
                                                                   string[] ids) {
      var q = from pid in ids select parameters.TryGetParameter( pid, ignoreCase, out var param) ? param : null;

      var result = from p in q where p != null && @where( p) select p;

      return ignoreCase
          ? result.Concat( parameters.AsEnumerable().FindParameters( true, ids).Where( where))
          : result;
    } // FindParameters

    private static IEnumerable<IDeviceParameter> FindParameters( this IEnumerable<IDeviceParameter> parameters,
                                                                   bool ignoreCase,
                                                                   string[] ids) {
      var comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

      // Orders matches by the position of their id in ids. With ids gain, virtual-parameter-gain,
      // vector-parameter-gain, "gain" gets key 0 and sorts ahead of "virtual-parameter-gain" with
      // key 1. Ties keep their input order.
      return from x in parameters where ids.Contains( x.UniqueId, comparer) orderby ids.TakeWhile( s => !comparer.Equals( s, x.UniqueId)).Count() select x;
    } // FindParameters

    /// <summary>
    /// The order of the candidates sets their priority: "gain" expands to "gain",
    /// "virtual-parameter-gain", "vector-parameter-gain".
    /// </summary>
    private static string[] GetPossibleIds( this string id) =>
        new string[] {
          id,
          DeviceParameterExtensions.VirtualPrefix + id,
          DeviceParameterExtensions.VectorPrefix + id
        };

    /// <summary>
    /// Searches only the parameter's own UniqueId, ignoring case and without expanding prefixes.
    /// </summary>
    private static IDeviceParameter<T> GetDeviceParameter<T>(this IDeviceParameterCollection paramColl, IDeviceParameter deviceParameter) {
      // An indexed parameter matches only indexed parameters with the same Index. A non-indexed
      // one matches only non-indexed parameters, so an indexed entry sharing the id is never
      // picked.
      if( deviceParameter is IIndexedDeviceParameter indexedParam) {
        Func<IDeviceParameter, bool> where = p => p is IIndexedDeviceParameter indexed && indexed.Index == indexedParam.Index;
        return paramColl.FindParameters( where, true, new string[]{ deviceParameter.UniqueId}).OfType<IDeviceParameter<T>>().FirstOrDefault();
      } else {
        Func<IDeviceParameter, bool> where = p => !(p is IIndexedDeviceParameter);
        return paramColl.FindParameters( where, true, new string[]{ deviceParameter.UniqueId}).OfType<IDeviceParameter<T>>().FirstOrDefault();
      }
    } // GetDeviceParameter

  } // DeviceParameterExtensions

} // DortaTor.Csa.Evaluation.Devices.Parameters
