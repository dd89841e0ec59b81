/*
 * Two versionable configurations hold per-partner order production items. The _V1 shape has a
 * replaceable list, while the current shape keeps one fixed list instance. Both report the
 * identifier "OrderProductionConfiguration". An extension method decides whether two current
 * configurations differ by comparing their item lists.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    /// <summary>
    /// Config version number
    /// </summary>
    public class OrderProductionConfiguration_V1 : IVersionableConfiguration
    {
        private List<OrderProductionConfigurationItem_V1> _orderProductionConfigurationItems;

        public OrderProductionConfiguration_V1()
        {
            _orderProductionConfigurationItems = new List<OrderProductionConfigurationItem_V1>();
        }

        public List<OrderProductionConfigurationItem_V1> OrderProductionConfigurationItems
        {
            get { return _orderProductionConfigurationItems; }
            set { _orderProductionConfigurationItems = value; }
        }

        public OrderProductionConfigurationItem_V1 this[string selectedPartner]
        {
            // Returns the first item whose PartnerName equals the key with case-sensitive string
            // equality, or null when none matches. With duplicate names, the earlier item wins.
            get { return _orderProductionConfigurationItems.FirstOrDefault(item => item.PartnerName.Equals(selectedPartner)); }
        }

        public string TypeIdentifier
        {
            // Uses nameof(OrderProductionConfiguration), not this _V1 class name, so both classes
            // report the same identifier.
            get { return nameof(OrderProductionConfiguration); }
        }
    }

    public class OrderProductionConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// Readonly and exposed without a setter, so callers can change the list content but can
        /// never swap the list instance.
        /// </summary>
        private readonly List<OrderProductionConfigurationItem> _orderProductionConfigurationItems;

        public OrderProductionConfiguration()
        {
            _orderProductionConfigurationItems = new List<OrderProductionConfigurationItem>();
        }

        public List<OrderProductionConfigurationItem> OrderProductionConfigurationItems
        {
            get { return _orderProductionConfigurationItems; }
        }

        public OrderProductionConfigurationItem this[string selectedPartner]
        {
            get { return _orderProductionConfigurationItems.FirstOrDefault(item => item.PartnerName.Equals(selectedPartner)); }
        }

        public string TypeIdentifier
        {
            get { return nameof(OrderProductionConfiguration); }
        }
    }

    public static class OrderProductionConfigurationExtensions
    {
        public static bool IsModified(this OrderProductionConfiguration x, OrderProductionConfiguration y)
        {
            // Returns false for the same instance, including both null. Returns true if exactly
            // one side is null or the runtime types differ. Otherwise it compares the item lists
            // position by position.
            if (ReferenceEquals(x, y)) return false;
            if (ReferenceEquals(x, null)) return true;
            if (ReferenceEquals(y, null)) return true;
            if (x.GetType() != y.GetType()) return true;

            return x.OrderProductionConfigurationItems.IsModified(y.OrderProductionConfigurationItems);
        }
    }
}
