/*
 * Holds a list of time orders, whereas DataOrder carries only one.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class Ordering : IOrdering
    {
        public IList<ITimeOrder> TimeOrders { get; set; }
    }
}
