/*
 * Holds the sort direction of a TimeOrder element; Direction is Ascending when never set.
 */
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class TimeOrder : ITimeOrder
    {
        #region Implementation of ITimeOrder

        public ListSortDirection Direction { get; set; }

        #endregion
    }
}
