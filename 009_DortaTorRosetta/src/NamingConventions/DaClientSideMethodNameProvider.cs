/*
 * Derives a short client-side method name from the server-side name by dropping the raldaren_
 * prefix and one or two further underscore-separated segments, chosen by whether the name starts
 * with raldaren_common in any case.
 */
using DortaTor.Rosetta.Core;
using System;
using System.Text.RegularExpressions;

namespace DortaTor.Rosetta.NamingConventions
{
	public class DaClientSideMethodNameProvider : IClientSideMethodNameProvider
	{
		private IServerSideMethodNameProvider _serverSideMethodNameProvider { get; }

		public DaClientSideMethodNameProvider(IServerSideMethodNameProvider serverSideMethodNameProvider)
		{
			_serverSideMethodNameProvider = serverSideMethodNameProvider;
		}

		public string ClientSideMethodName(Type featuresetInterfaceType, uint methodId)
		{
			var serverSideMethodName = _serverSideMethodNameProvider.ServerSideMethodName(featuresetInterfaceType, methodId);

			Regex regex;
			// Names starting raldaren_common drop one prefix segment; all others drop two. For example
			// raldaren_common_reset gives reset, and raldaren_dev_core_init gives init.
			if (serverSideMethodName.ToLower().StartsWith("raldaren_common"))
			{
				regex = new Regex(@"raldaren_[^_]+_(?<method>[^\s]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
			}
			else
			{
				regex = new Regex(@"raldaren_[^_]+_[^_]+_(?<method>[^\s]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
			}

			// The patterns are not anchored and ignore case, and the method group keeps later
			// underscores, so raldaren_dev_core_set_mode gives set_mode.
			var match = regex.Match(serverSideMethodName);
			if (!match.Success)
			{
				// A name with too few segments, or one without raldaren_, yields an empty string.
				return string.Empty;
			}

			return match.Groups["method"].Value;
		}
	}
}
