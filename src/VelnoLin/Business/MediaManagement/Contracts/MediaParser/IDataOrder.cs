/*
 * Template node giving the time order used for workspace data.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IDataOrder
    {
        ITimeOrder TimeOrder { get; set; }
    }
}
