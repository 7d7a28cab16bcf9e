/*
 * Marks a client class with an optional explicit type identifier, which GetClientTypeId reads.
 */
namespace DortaTor.EvalClient
{
	using System;

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ClientAttribute : Attribute
	{
		public string ClientTypeId { get; set; }
	}
}
