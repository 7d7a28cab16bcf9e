/*
 * Helpers for client types and raw buffers: finding a client's identifier and assembly version,
 * picking the n-th context of a given type from a list, and converting between strings and
 * fixed-size byte buffers in the platform default encoding.
 */
namespace DortaTor.EvalClient
{
	using DortaTor.Peitho;

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Text;

	public static class ClientExtensions
	{
		public static string GetClientTypeId(this Type clientType)
		{
			var attribute = clientType.GetCustomAttribute<ClientAttribute>();

			// Falls back to the full type name when the attribute is absent or its identifier is
			// null, empty or whitespace.
			var clientId = !string.IsNullOrWhiteSpace(attribute?.ClientTypeId) ? attribute.ClientTypeId : clientType.FullName;

			return clientId;
		}

		public static Version GetClientAssemblyVersion(this Type clientType)
		{
			return clientType.Assembly.GetName().Version;
		}

		/// <summary>
		/// Exact type matches are tried first, then any instance assignable to T, with the index
		/// counted within each match list. Example: with items [A, B derived from A, A] and T = A,
		/// index 1 returns the second A and skips B.
		/// </summary>
		public static T Get<T>(this IEnumerable items, int index) where T : ExecutionContextBase
		{
			var itemList = items.Cast<ExecutionContextBase>().ToList();

			var matchingItems = itemList.FindAll(t => t.GetType().Equals(typeof(T)));
			if (0 <= index && matchingItems.Count > index)
			{
				return (T)matchingItems[index];
			}

			matchingItems = itemList.FindAll(t => t is T);
			if (0 <= index && matchingItems.Count > index)
			{
				return (T)matchingItems[index];
			}

			throw new InvalidOperationException($"Failed to locate item of type {typeof(T)} and index {index}. Found {matchingItems.Count} items of type {typeof(T)}.");
		}

		public static string Stringify(this byte[] byteArray)
		{
			// Decoding keeps any trailing zero padding, and the trims then remove surrounding
			// whitespace and NUL characters so only the text remains.
			return Encoding.Default.GetString(byteArray).Trim().Trim('\0');
		}

		/// <summary>
		/// Returns a zeroed buffer of exactly size bytes: a longer string is cut off and a shorter
		/// one leaves trailing zeros.
		/// </summary>
		public static byte[] ToBuffer(this string str, int size)
		{
			var byteArray = new byte[size];

			var stringBytes = Encoding.Default.GetBytes(str);

			Array.Copy(stringBytes, byteArray, Math.Min(stringBytes.Length, byteArray.Length));

			return byteArray;
		}

		/// <summary>
		/// The target buffer is not cleared, so bytes past the string's length keep their old
		/// values.
		/// </summary>
		public static void CopyTo(this string str, byte[] byteArray)
		{
			var srcBytes = Encoding.Default.GetBytes(str);

			Array.Copy(srcBytes, byteArray, Math.Min(srcBytes.Length, byteArray.Length));
		}
	}
}
