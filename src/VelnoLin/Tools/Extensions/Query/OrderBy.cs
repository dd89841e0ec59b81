/*
 * Keeps a serializable list of sort elements and a coalesce flag; constructors never leave the
 * list null, and elements are added or removed in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VelnoLin.Tools.Extensions.Query
{
    [DataContract]
    public class OrderBy
    {
        private IList<OrderByElement> _orderByElements;

        [DataMember]
        public IList<OrderByElement> OrderByElements
        {
            get => _orderByElements;
            private set => _orderByElements = value;
        }

        private bool _isCoalesce;
        [DataMember]
        public bool IsCoalesce
        {
            get => _isCoalesce;
            set => _isCoalesce = value;
        }

        public OrderBy()
        {
            OrderByElements = new List<OrderByElement>();
            IsCoalesce = false;
        }

        public OrderBy(IEnumerable<OrderByElement> orderByElements, bool isCoalesce)
        {
            // ToList copies the input, so later changes to the caller's sequence do not affect
            // this list; a null input yields an empty list.
            OrderByElements = orderByElements?.ToList() ?? new List<OrderByElement>();
            IsCoalesce = isCoalesce;
        }

        public void AddOrderByElement(OrderByElement orderByElement)
        {
            // Contains uses reference equality here, since OrderByElement does not override
            // Equals, so separate instances with equal fields are both added.
            if (OrderByElements.Contains(orderByElement)) return;

            OrderByElements.Add(orderByElement);
        }

        public void RemoveOrderByElement(OrderByElement orderByElement)
        {
            if (OrderByElements.Contains(orderByElement))
            {
                OrderByElements.Remove(orderByElement);
            }
        }

    }
}
