/*
 * Wrap-panel ordering node holding a list of time orders.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IOrdering
    {
        IList<ITimeOrder> TimeOrders { get; set; }
    }
}
