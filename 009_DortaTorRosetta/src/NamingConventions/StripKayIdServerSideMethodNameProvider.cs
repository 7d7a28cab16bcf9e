/*
 * Maps a method ID to a server-side name by finding the enum named by the enumeration provider,
 * taking the member name for the ID and reshaping it. Returns an empty string when the enum type
 * is not found.
 */
using DortaTor.Rosetta.Core;
using System;
using System.Text.RegularExpressions;

namespace DortaTor.Rosetta.NamingConventions
{
	public class StripKayIdServerSideMethodNameProvider : IServerSideMethodNameProvider
	{
		private IMethodEnumerationProvider _enumerationProvider { get; }

		public StripKayIdServerSideMethodNameProvider(IMethodEnumerationProvider enumerationProvider)
		{
			_enumerationProvider = enumerationProvider;
		}

		/// <summary>
		/// Like the Raldaren variant but always adds raldaren_. For example kadi_foo_id gives raldaren_raldaren_foo.
		/// </summary>
		public string ServerSideMethodName(Type featuresetInterfaceType, uint methodId)
		{
			var methodEnum = ReflectionMethods.GetEnumType(_enumerationProvider.MethodEnumerationName(featuresetInterfaceType));

			if (null != methodEnum)
			{
				var crcName = Enum.ToObject(methodEnum, methodId)?.ToString();

				if (!string.IsNullOrEmpty(crcName))
				{
					// Removes one leading k in any case, then a trailing _id in exact case, so
					// kFoo_id becomes Foo and then raldaren_Foo.
					var modulationMethod = Regex.Replace(Regex.Replace(crcName, @"^k", string.Empty, RegexOptions.IgnoreCase), @"_id$", string.Empty);
					return "raldaren_" + modulationMethod;
				}
			}
			return string.Empty;
		}
	}
}
