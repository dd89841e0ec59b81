using System;
using Newtonsoft.Json;

namespace VelnoLin.Tools.Extensions.JsonConverters
{
	/// <summary>
	/// Helpers to convert POCOs to/from json strings.
	/// </summary>
	public static class JsonConversionHelper
	{
		/// <summary>
		/// Convert the current instance into a Json string.
		/// </summary>
		public static string ToJsonString<T>(this T instance, bool indented = true)
		{
			// Reference loops are skipped rather than raising, so cyclic object graphs serialize
			// with the back-references left out.
			return JsonConvert.SerializeObject(instance, indented ? Formatting.Indented : Formatting.None, new JsonSerializerSettings
			{
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			});
		}

		/// <summary>
		/// Convert the current Json string to an instance of the specified type T.
		/// </summary>
		public static T JsonToInstance<T>(this string jsonString)
		{
			var derivedInstance = JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings
			{
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			});

			return derivedInstance;
		}

		/// <summary>
		/// Convert the current Json string to an instance of the specified type T.
		/// </summary>
		/// <returns>The resulting deserialized instance, or null if serialization failure.</returns>
		public static T TryJsonToInstance<T>(this string jsonString)
		{
			// Any deserialization failure is swallowed and reported on the console; callers get
			// default(T), which is null only for reference and nullable types.
			try
			{
				var derivedInstance = JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings
				{
					ReferenceLoopHandling = ReferenceLoopHandling.Ignore
				});

				return derivedInstance;
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Exception while deserialing json to target type <{typeof(T).FullName}>: {ex}");
				// For value types this is indistinguishable from a real zero or default value.
				return default(T);
			}
		}
	}
}
