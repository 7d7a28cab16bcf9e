using DortaTor.Rosetta.Core;
using System;
using System.Reflection;

namespace DortaTor.Rosetta.NamingConventions
{ 
	public class FlexClientSideMethodNameProvider : IClientSideMethodNameProvider
	{
		private IServerSideMethodNameProvider _serverSideMethodNameProvider { get; }

		public FlexClientSideMethodNameProvider(IServerSideMethodNameProvider serverSideMethodNameProvider)
		{
			_serverSideMethodNameProvider = serverSideMethodNameProvider;
		}

		/// <summary>
		/// Builds the longest needed suffix of underscore segments, stopping at the first that
		/// reflection finds on the interface. For raldaren_x_set_mode it tries mode, then set_mode, and
		/// so on.
		/// </summary>
		public string ClientSideMethodName(Type featuresetInterfaceType, uint methodId)
		{
			var methodStrings = _serverSideMethodNameProvider.ServerSideMethodName(featuresetInterfaceType, methodId).Split('_');

			var clientSideMethodName = string.Empty;

			MethodInfo methodInfo;
			var end = methodStrings.Length - 1;
			clientSideMethodName = methodStrings[end--];
			while (end >= 0)
			{
				if (ReflectionMethods.TryGetClientSideMethodInfo(featuresetInterfaceType, clientSideMethodName, out methodInfo))
				{
					break;
				}

				// If no suffix matches, the loop ends with the whole server-side name.
				clientSideMethodName = methodStrings[end--] + "_" + clientSideMethodName;
			}

			return clientSideMethodName;
		}
	}
}
