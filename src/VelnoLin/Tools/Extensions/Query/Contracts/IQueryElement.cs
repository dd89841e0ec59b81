/*
 * One query condition: a key compared with a value by an operator. ServiceKnownType lets WCF carry
 * QueryElement and QueryList behind this interface.
 */
using System.ServiceModel;
using Newtonsoft.Json;
using VelnoLin.Tools.Query.Contracts;

namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// Interface for a query element object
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
