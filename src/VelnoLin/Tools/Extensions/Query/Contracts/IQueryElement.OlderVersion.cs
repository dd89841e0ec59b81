using System.ServiceModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// Query element operator type
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
	public enum QueryOperator
	{
		/// <summary>
		/// Serialized by name. The numeric order is not a precedence.
		/// </summary>
		Gt = 0x000,
		Lt = 0x001,
		Ge = 0x002,
		Le = 0x003,
		Eq = 0x004,
		Like = 0x005,
		In = 0x006,
        /// <summary>
        /// Default is distinct from Eq.
        /// </summary>
        Default = 0x007,
        NotEq = 0x008
	}

    /// <summary>
    /// Query elements are 'atomic' key/value pairs which 
    /// will be usually put into 'QueryLists'.
    /// 
    /// They define a 'mini-condition' with an operator.
    ///
    /// EXAMPLE:
    /// For having all patients with surname 'Miller' you have to create a
    /// query element where 
    ///     - the key would be: patient.surname
    ///     - the value would be: Miller ('Miller' could also be regular expression)
    ///     - and the query operator would be QueryOperator.Eq
    /// 
    /// These query elements will then be put in a list.
    /// </summary>
    [ServiceKnownType(typeof(QueryElement))]
    [ServiceKnownType(typeof(QueryList))]
    public interface IQueryElement
    {
        string Key { get; }
        object Value { get; }
        QueryOperator Operator { get; }
    }
}
