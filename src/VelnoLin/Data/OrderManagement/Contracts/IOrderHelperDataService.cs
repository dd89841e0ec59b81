using System;
using System.Collections.Generic;

namespace VelnoLin.Data.OrderManagement.Contracts
{
    /// <summary>
    /// Helper for the order data service.
    /// </summary>
    public interface IOrderHelperDataService
    {
        /// <summary>
        /// returns all OrderIds who has ScheduledProcedureStep items assigned which
        /// have more than on mpps-instance.
        /// This indicates a broken structure in the database.
        /// </summary>
        List<int?> GetContainedBrokenOrderIds(IList<Int32> orderIdsToCheck);
    }
}
