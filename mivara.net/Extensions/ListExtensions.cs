using System;
using System.Collections.Generic;
using System.Linq;

namespace mivara.net.Extensions
{
	public static class ListExtensions
	{
		/// <summary>
		/// True for a null list as well as an empty one.
		/// </summary>
		public static bool IsNullOrEmpty<T>(this List<T> list)
		{
			return (list == null || !list.Any());
		}

		/// <summary>
		/// Joins URL-encoded pairs as key=value with '&amp;', in dictionary enumeration order;
		/// {"a":"1","b":"2"} gives "a=1&amp;b=2", and an empty dictionary gives "".
		/// </summary>
		public static string ToQueryString(this Dictionary<string, string> postData)
		{
			var result = postData.Select(x =>
				string.Format("{0}={1}", Uri.EscapeDataString(x.Key), Uri.EscapeDataString(x.Value)));
			return string.Join("&", result);
		}

		/// <summary>
		/// Adds the pair only when the value is not null.
		/// </summary>
		public static void AddIfNotNull(this Dictionary<string, string> parameters, string key, object value)
		{
			if (value != null)
			{
				parameters.Add(key, value.ToString());
			}
		}
	}
}
