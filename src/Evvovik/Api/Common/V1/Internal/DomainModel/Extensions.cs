using System;
using Evvovik.Api.Common.V1.DomainModel;

namespace Evvovik.Api.Common.V1.Internal.DomainModel
{
    internal static class Extensions
    {
        /// <summary>
        /// Maps core order states one to one. Any other core value throws
        /// ArgumentOutOfRangeException, so a state added to the core also needs a case here.
        /// </summary>
        public static OrderState ToApi(this VelnoLin.Tools.Order.OrderState that)
        {
            switch (that)
            {
                case VelnoLin.Tools.Order.OrderState.Scheduled:
                    return OrderState.Scheduled;
                case VelnoLin.Tools.Order.OrderState.Accepted:
                    return OrderState.Accepted;
                case VelnoLin.Tools.Order.OrderState.InProgress:
                    return OrderState.InProgress;
                case VelnoLin.Tools.Order.OrderState.Completed:
                    return OrderState.Completed;
                default:
                    throw new ArgumentOutOfRangeException(nameof(that));
            }
        }

        /// <summary>
        /// Same strict rule: a core Sex value without a case here throws instead of becoming
        /// unknown.
        /// </summary>
        public static Sex ToApi(this VelnoLin.Tools.Sex that)
        {
            switch (that)
            {
                case VelnoLin.Tools.Sex.Unknown:
                    return Sex.Unknown;
                case VelnoLin.Tools.Sex.Male:
                    return Sex.Male;
                case VelnoLin.Tools.Sex.Female:
                    return Sex.Female;
                default:
                    throw new ArgumentOutOfRangeException(nameof(that));
            }
        }

        public static OrderExecutionMode ToApi(this VelnoLin.Tools.Order.OrderExecutionMode? that)
        {
            // A missing execution mode means the default of the domain, AutoAccept.
            if (!that.HasValue)
            {
                return OrderExecutionMode.AutoAccept;
            }
            switch (that)
            {
                case VelnoLin.Tools.Order.OrderExecutionMode.AutoAccept:
                    return OrderExecutionMode.AutoAccept;
                case VelnoLin.Tools.Order.OrderExecutionMode.Manual:
                    return OrderExecutionMode.Manual;
                // A value that is present but unmapped still throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(that), that, null);
            }
        }
    }
}
