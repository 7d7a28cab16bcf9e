using DortaTor.Rosetta.Core;
using System;
using System.Text.RegularExpressions;

namespace DortaTor.Rosetta.NamingConventions
{
	public class DfaClientSideMethodNameProvider : IClientSideMethodNameProvider
	{
		private IServerSideMethodNameProvider _serverSideMethodNameProvider { get; }

		public DfaClientSideMethodNameProvider(IServerSideMethodNameProvider serverSideMethodNameProvider)
		{
			_serverSideMethodNameProvider = serverSideMethodNameProvider;
		}

		/// <summary>
		/// Strips a leading raldaren_ plus the interface type name, ignoring case. For example, with
		/// type Foo, raldaren_foo_start gives start; without that prefix the name is unchanged.
		/// </summary>
		public string ClientSideMethodName(Type featuresetInterfaceType, uint methodId)
		{
			return Regex.Replace(
				_serverSideMethodNameProvider.ServerSideMethodName(featuresetInterfaceType, methodId), 
				@"^raldaren_" + featuresetInterfaceType.Name + "_", string.Empty, RegexOptions.IgnoreCase);
		}
	}
}
