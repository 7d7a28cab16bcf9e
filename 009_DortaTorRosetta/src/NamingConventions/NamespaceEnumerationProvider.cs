/*
 * Builds the enum type name: for A.B.Foo the result is A.B._Foo_ids.
 */
using DortaTor.Rosetta.Core;
using System;

namespace DortaTor.Rosetta.NamingConventions
{
	public class NamespaceEnumerationProvider : IMethodEnumerationProvider
	{
		public string MethodEnumerationName(Type featuresetInterfaceType)
		{
			return featuresetInterfaceType.Namespace + "._" + featuresetInterfaceType.Name + "_ids";
		}
	}
}
