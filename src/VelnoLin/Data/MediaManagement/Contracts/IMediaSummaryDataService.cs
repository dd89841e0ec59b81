using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// The media summary data service, registered in the data server's container and as a REST client; it holds no
    /// operation yet (MediaSummaryDataService implements none).
    /// </summary>
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMediaSummaryDataService
    {
    }
}
