using DortaTor.Rosetta.Core;
using System;
using System.Text.RegularExpressions;

namespace DortaTor.Rosetta.NamingConventions
{
	public class StripKayRaldarenIdServerSideMethodNameProvider : IServerSideMethodNameProvider
	{
		private IMethodEnumerationProvider _enumerationProvider { get; }

		public StripKayRaldarenIdServerSideMethodNameProvider(IMethodEnumerationProvider enumerationProvider)
		{
			_enumerationProvider = enumerationProvider;
		}

		/// <summary>
		/// Looks up the ID in the enum; removes a leading k (any case) and a trailing _id, then
		/// adds raldaren_ unless the name already starts with lower-case raldaren. For example kRaldarenFoo_id
		/// gives raldaren_RaldarenFoo, and kadi_foo_id gives raldaren_foo.
		/// </summary>
		public string ServerSideMethodName(Type featuresetInterfaceType, uint methodId)
		{
			var methodEnum = ReflectionMethods.GetEnumType(_enumerationProvider.MethodEnumerationName(featuresetInterfaceType));

			if (null != methodEnum)
			{
				// An ID with no named member turns into its number as text, which then passes
				// through the same steps.
				var crcName = Enum.ToObject(methodEnum, methodId)?.ToString();

				if (!string.IsNullOrEmpty(crcName))
				{
					var modulationMethod = Regex.Replace(Regex.Replace(crcName, @"^k", string.Empty, RegexOptions.IgnoreCase), @"_id$", string.Empty);
					if (modulationMethod.StartsWith("raldaren"))
					{
						return modulationMethod;
					}

					return "raldaren_" + modulationMethod;
				}
			}
			// Gives an empty string when the enum type is not found.
			return string.Empty;
		}
	}
}
