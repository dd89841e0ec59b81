using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Query.JsonConverters;
using VelnoLin.Tools.Order;
using JsonConverter = Newtonsoft.Json.JsonConverter;

namespace VelnoLin.Tools.Query.Contracts
{
    /// <summary>
    /// The elementary details that build up a query
    /// </summary>
    [KnownType(typeof(object[]))]
    [KnownType(typeof(OrderState))]
    [JsonConverter(typeof(QueryElementJsonNetConverter))]
    [DataContract]
    public sealed class QueryElement : IQueryElement, IEquatable<QueryElement>
    {
        /// <summary>
        /// Public constructor for creating a new instance of the <see cref="QueryElement"/> class and initializes it with the given 'key', 'value' and 'queryOperator'.
        /// Query operators that work with an IEnumerable of elements like '<see cref="QueryOperator.In"/>' require an enumeration as 'value'.
        /// </summary>
        /// <param name="key"> The name of the queried element. </param>
        /// <param name="value"> The value that the property in the queried object shall match. </param>
        /// <param name="queryOperator"> The way how the key and value should be compared (operator). </param>
        public QueryElement(string key, object value, QueryOperator queryOperator)
        {
            // Blank keys are rejected here, but deserialization fills the fields directly and does
            // not run this check.
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentException("The 'key' of a query element must not be null or whitespace.");

            this._key = key;

            // Any operator other than In keeps the value as given; only In converts it to an
            // array.
            if (queryOperator != QueryOperator.In)
            {
                this._value = value;

                // Default: Eq for simple values, otherwise Like
                if (queryOperator == QueryOperator.Default)
                {
                    // Only these integral, Guid, DateTime and bool types map to Eq; strings, null
                    // and every other type map to Like.
                    if (value is bool || value is int || value is Guid ||
                        value is DateTime || value is byte || value is short || value is long ||
                        value is uint || value is ulong || value is ushort || value is sbyte)
                    {
                        this._operator = QueryOperator.Eq;
                        // Returning early keeps the resolved operator from being overwritten by
                        // the assignment below.
                        return;
                    }

                    // Default
                    else
                    {
                        this._operator = QueryOperator.Like;
                        return;
                    }
                }

                // Set the operator
                this._operator = queryOperator;
                return;
            }

            if (!(value is IEnumerable enumerableValue))
                throw new ArgumentException("The 'In'-operator requires an enumeration of values as given 'value'.");

            // The enumeration is read once into an object[]. Later changes to the source do not
            // reach the element, and the array type matches the KnownType declared on the class.
            var itemArr = enumerableValue.Cast<object>().ToArray();
            this._value = itemArr;

            // Set the operator
            this._operator = queryOperator;
        }
        /// <summary>
        /// Private fields carry the data contract, so the serializer writes them without going
        /// through the read-only properties.
        /// </summary>
        [DataMember]
        private string _key;
        [DataMember]
        private object _value;
        [DataMember]
        private QueryOperator _operator;

        /// <inheritdoc />
        public string Key => this._key;

        /// <inheritdoc />
        public object Value => this._value;

        /// <inheritdoc />
        public QueryOperator Operator => this._operator;

        /// <inheritdoc />
        public bool Equals(QueryElement other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;

            if (!other.GetType().Equals(this.GetType())) return false;

            if (!this.Key.Equals(other.Key)) return false;
            // Values are compared with object.Equals, so the result depends on how the value type
            // defines equality.
            if (!object.Equals(this.Value, other.Value)) return false;
            if (this.Operator != other.Operator) return false;

            return true;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return this.Equals(obj as QueryElement);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Unchecked lets the multiplications wrap around instead of throwing on overflow.
            unchecked
            {
                // The FNV offset basis does not fit in an int, so the cast wraps it to
                // -2128831035.
                var hash = (int)2166136261;
                hash = (hash * 16777619) ^ Key.GetHashCode();
                hash = (hash * 16777619) ^ (Value?.GetHashCode() ?? 0);
                return (hash * 16777619) ^ Operator.GetHashCode();
            }
        }
    }
}
