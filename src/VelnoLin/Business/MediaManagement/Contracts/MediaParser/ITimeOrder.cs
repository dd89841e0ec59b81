/*
 * Time ordering node giving an ascending or descending sort direction.
 */
using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface ITimeOrder
    {
        ListSortDirection Direction { get; set; }
    }
}
