/*
 * Serializable pair of a property name and a sort direction, used as one entry in an OrderBy list.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Tools.Extensions.Query
{
    [DataContract]
    public class OrderByElement
    {
        private QueryOrderType _orderDirection;
        private string _propertyName;
        [DataMember]
        public QueryOrderType OrderDirection
        {
            get => _orderDirection;
            set => _orderDirection = value;
        }
        /// <summary>
        /// No check is made, so any string, including null, is stored as given.
        /// </summary>
        [DataMember]
        public string PropertyName
        {
            get => _propertyName;
            set => _propertyName = value;
        }
    }
}
