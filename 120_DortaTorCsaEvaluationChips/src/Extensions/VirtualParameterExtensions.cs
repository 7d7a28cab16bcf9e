/*
 * Turns XML virtual parameter definitions into runtime device parameters. Each scalar or arrayed
 * definition maps its ParameterType to a CLR type through a fixed table. It converts its default
 * value and validator values from strings into that type, then builds the closed generic
 * VirtualParameter<T> or ArrayedVirtualParameter<T> by reflection. Each definition gets an
 * enumeration validator, a range validator, or an empty one when neither is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Chips.Extensions
{
	public static class VirtualParameterExtensions
	{
		/// <summary>
		/// Any ParameterType missing from this table makes the indexer lookups in GetParameter and
		/// GetArrayedParameter throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ParameterType, Type> ParameterTypeLookup = new Dictionary<ParameterType, Type>
													   {
														   { ParameterType.BigInteger, typeof(System.Numerics.BigInteger) },
														   { ParameterType.Boolean, typeof(Boolean) },
														   { ParameterType.Byte, typeof(Byte) },
														   { ParameterType.Double, typeof(Double) },
														   { ParameterType.Decimal, typeof(Decimal) },
														   { ParameterType.Float, typeof(Single) },
														   { ParameterType.Integer, typeof(Int32) },
														   { ParameterType.Long, typeof(Int64) },
														   { ParameterType.SByte, typeof(SByte) },
														   { ParameterType.Short, typeof(Int16) },
														   { ParameterType.String, typeof(String) },
														   { ParameterType.UInteger, typeof(UInt32) },
														   { ParameterType.ULong, typeof(UInt64) },
														   { ParameterType.UShort, typeof(UInt16) },
													   };

		public static IEnumerable<IDeviceParameter> CreateVirtualParameterDefinitions(this VirtualParameterDefinitions definitions)
		{
			// The Select projections are deferred, so lookup or conversion failures appear while
			// the list below is filled, not on this line; a null definitions object leaves both
			// sequences null.
			var validList = definitions?.ParameterDefinition?.Select(GetParameter);
			var validList2 = definitions?.ArrayedParameterDefinition?.Select(GetArrayedParameter);

			var parameterList = new List<IDeviceParameter>();
			if (validList.AnyOrDefault())
			{
				parameterList.AddRange(validList);
			}

			if (validList2.AnyOrDefault())
			{
				parameterList.AddRange(validList2);
			}

			// When neither source yields anything, an empty sequence is returned instead of the
			// empty list.
			if (!parameterList.AnyOrDefault())
				return Enumerable.Empty<IDeviceParameter>();

			return parameterList;
		}

		private static IDeviceParameter GetParameter(VirtualParameter xmlDefinition)
		{
			var genericParamType = ParameterTypeLookup[xmlDefinition.Type];
			var validator = GetValidator(xmlDefinition.Validation, genericParamType);
			Widgets widget;
			// The widget is matched by name, and any name not in Widgets falls back to
			// Widgets.None instead of failing.
			if (!Enum.TryParse(xmlDefinition.Widget.ToString(), out widget))
			{
				widget = Widgets.None;
			}
			var name = xmlDefinition.Name;
			// For a name "Gain Setting" the member name becomes "gain-setting"; only spaces are
			// replaced.
			var memberName = name.ToLowerInvariant().Replace(' ', '-');
			var defaultValue = genericParamType.ConvertFromString(xmlDefinition.DefaultData);
			// The generic type is closed over the looked-up CLR type and given name, member name,
			// default, validator and widget in this order.
			var genericInstance = typeof(VirtualParameter<>).CreateGenericInstance(genericParamType, name, memberName, defaultValue, validator, widget);
			return (IDeviceParameter)genericInstance;
		}

		private static IDeviceParameter GetArrayedParameter(ArrayedVirtualParameter xmlDefinition)
		{
			var genericParamType = ParameterTypeLookup[xmlDefinition.Type];
			var validator = GetValidator(xmlDefinition.Validation, genericParamType);
			Widgets widget;
			if (!Enum.TryParse(xmlDefinition.Widget.ToString(), out widget))
			{
				widget = Widgets.None;
			}
			var name = xmlDefinition.Name;
			var memberName = name.ToLowerInvariant().Replace(' ', '-');
			var defaultValue = genericParamType.ConvertFromString(xmlDefinition.DefaultData);
			// Unlike the scalar case, no member name is passed, and ArrayCount follows the default
			// value.
			var genericInstance = typeof(ArrayedVirtualParameter<>).CreateGenericInstance(genericParamType, name, defaultValue, xmlDefinition.ArrayCount, validator, widget);
			return (IDeviceParameter)genericInstance;
		}

		/// <summary>
		/// An enumeration validator takes precedence over a range validator; a null Validation or
		/// any other item yields an empty validator for the type.
		/// </summary>
		private static object GetValidator(ValidatorTypes xmlDefinitionValidation, Type type)
		{
			if (xmlDefinitionValidation?.Item is EnumerationValidator enumVal)
				return GetEnumValidator(type, enumVal);

			if (xmlDefinitionValidation?.Item is RangeValidator rangeVal)
				return GetRangeValidator(type, rangeVal);

			return GetEmptyValidator(type);
		}

		private static object GetEmptyValidator(Type type)
		{
			return Activator.CreateInstance(typeof(EmptyValidator<>).MakeGenericType(type));
		}

		private static object GetRangeValidator(Type type, RangeValidator rangeVal)
		{
			// Min, max and increment are each converted to the parameter's own type, so for an
			// Integer parameter "0", "255" and "1" become Int32 values.
			var min = type.ConvertFromString(rangeVal.Min);
			var max = type.ConvertFromString(rangeVal.Max);
			var increment = type.ConvertFromString(rangeVal.Increment);
			return typeof(VirtualRangeValidator<>).CreateGenericInstance(type, min, max, increment);
		}

		private static object GetEnumValidator(Type type, EnumerationValidator enumVal)
		{
			// The List<EnumerationElement<T>> is created and filled by reflection because T is
			// known only at run time; each element pairs its name with its value converted to T,
			// in document order.
			object enumElementInstance = null;
			var typeElem = typeof(EnumerationElement<>);
			var makeEnumElement = typeElem.MakeGenericType(type);
			var typeList = typeof(List<>);
			var makeEnumElementList = typeList.MakeGenericType(makeEnumElement);
			var actualEnumElementList = Activator.CreateInstance(makeEnumElementList);
			enumVal.Elements.ForEach(elem =>
									 {
										 var convertedValue = type.ConvertFromString(elem.Value);
										 enumElementInstance = Activator.CreateInstance(makeEnumElement, elem.Name, convertedValue);
										 makeEnumElementList.GetMethod("Add")?.Invoke(actualEnumElementList, new[] { enumElementInstance });
									 });
			return Activator.CreateInstance(typeof(VirtualEnumerationValidator<>).MakeGenericType(type), actualEnumElementList);
		}
	}
}
