using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.Extensions.Query
{
    /// <summary>
    /// Query order type 
    /// indicates how the result will be sorted
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
	public enum QueryOrderType
	{
		/// <summary>
		/// JSON uses member names. The numeric values matter only where code casts to int.
		/// </summary>
		Ascending = 0x003,
		Descending = 0x00d,
        None = 0x049
	}

	/// <summary>
	/// Query list type
	/// indicates how elements of a 'QueryList'
	/// will be concatenated to each other
	/// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
	public enum QueryListType
	{
		And = 0x013,
		Or = 0x025,
        NotSpecified = 0x05d
	}
}
