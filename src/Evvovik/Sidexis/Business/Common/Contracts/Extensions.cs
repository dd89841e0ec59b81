/*
 * Extension helpers for splitting a dictionary entry into key and value, building readable
 * duration text, finding a descriptor by logical name, telling viewset and WLS orders apart, and
 * filtering open orders for display.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Sidexis.Common.Resources.Properties;
using FenterixMediaDescriptorExtensions = VelnoLin.Business.MediaManagement.Contracts.Viewset.MediaDescriptorExtensions;
using SidexisMediaDescriptorExtensions = Evvovik.Sidexis.Business.Common.Contracts.MediaDescriptorExtensions;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public static class Extensions
    {
        /// <summary>
        /// Lets a dictionary entry be taken apart into its key and value (foreach (var (key, value) in ...)).
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        /// <summary>
        /// Writes whole total hours, then the minutes component, and shows seconds only when
        /// nothing else was written. For example, 1 h 30 min 45 s gives "1 HourString  30
        /// MinuteString" with two spaces between the parts, 45 s gives "45 SecondString", and 26 h
        /// gives "26 HourString" because TotalHours counts across days. Spans shorter than one
        /// second, and negative spans, give an empty string.
        /// </summary>
        public static string TimeString(this System.TimeSpan timeSpan)
        {
            var text = new System.Text.StringBuilder();
            if ((int)timeSpan.TotalHours > 0)
            {
                text.Append((int)timeSpan.TotalHours).Append(" ").Append(Resources.HourString);
            }
            if (timeSpan.Minutes > 0)
            {
                if (text.Length > 0)
                {
                    text.Append("  ");
                }
                text.Append(timeSpan.Minutes).Append(" ").Append(Resources.MinuteString);
            }
            if ((int)timeSpan.TotalSeconds > 0 && text.Length == 0)
            {
                text.Append((int)timeSpan.TotalSeconds).Append(" ").Append(Resources.SecondString);
            }
            return text.ToString();
        }
    }

    public static class MediaDescriptorExtensions
    {
        public static IMediaBaseDescriptorModel TryGetDescriptor(
            this IList<IMediaBaseDescriptorModel> descriptorModels, string logicalName)
        {
            // SingleOrDefault returns null when no descriptor matches and throws
            // InvalidOperationException when more than one descriptor has the logical name.
            return descriptorModels.SingleOrDefault(it => it.LogicalName == logicalName);
        }
    }

    public static class OrderExtensions
    {
        /// <summary>
        /// Returns true when the order is itself a viewset or its direct parent, looked up through
        /// the order manager, is one. Only one level of parents is checked, and a missing, empty or
        /// unknown parent gives false.
        /// </summary>
        public static bool IsPartOfAViewset(this IOrderManager orderManager, IOrderModel orderModel)
        {
            if (FenterixMediaDescriptorExtensions.IsViewset(orderModel.OrderMediaType.LogicalName))
            {
                return true;
            }

            if (orderModel.Parent == null || orderModel.Parent == System.Guid.Empty)
            {
                return false;
            }
            var parentOrderModel = orderManager.GetOrderModel(orderModel.Parent.Value);
            return parentOrderModel != null && FenterixMediaDescriptorExtensions.IsViewset(parentOrderModel.OrderMediaType.LogicalName);

        }

        public static bool IsWls(this IOrderManager orderManager, IOrderModel orderModel)
        {
            // Both conditions must hold, so a WLS scan mode without a positive external order id
            // does not count.
            return (orderModel.ExternalOrderId > 0) && (orderModel.ScanMode == ScanMode.Wls);

        }

        /// <summary>
        /// An order is kept when it is not part of a viewset or includeViewSets is set, and the
        /// same rule applies to WLS; the single | runs both checks for every order. A non-null
        /// patientFilter also limits the result to orders with a matching patient Guid. The filters
        /// are deferred and run again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<IOrderModel> GetOrdersForFrontend(this IOrderManager orderManager, bool includeViewSets, bool includeWls, IPatientModel patientFilter)
        {
            var allOpenOrders =
                orderManager.GetOpenOrders(false)
                    .Where(it => !orderManager.IsPartOfAViewset(it) | includeViewSets)
                    .Where(it => !orderManager.IsWls(it) | includeWls);

            if (null != patientFilter)
            {
                return allOpenOrders.Where(it => it.Patient.Guid == patientFilter.Guid);
            }
            return allOpenOrders;
        }

    }
}
