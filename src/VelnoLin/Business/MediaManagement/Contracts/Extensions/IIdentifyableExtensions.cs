/*
 * Compares two IIdentifyable objects by their Guid values, treating a null on either side as
 * unequal.
 */
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.Contracts.Extensions
{
    public static class IIdentifyableExtensions
    {
        public static bool EqualsByGuid(this IIdentifyable instance, IIdentifyable instanceToCompare)
        {
            // Two nulls also give false.
            if (instance == null || instanceToCompare == null)
            {
                return false;
            }

            return instance.Guid == instanceToCompare.Guid;
        }
    }
}
