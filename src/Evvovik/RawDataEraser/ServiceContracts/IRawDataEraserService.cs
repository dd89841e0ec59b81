/*
 * WCF contract to fetch the whole settings set, send it back updated, and start erasing for one
 * category at once.
 */
using System.ServiceModel;

namespace Evvovik.RawDataEraser.ServiceContracts
{
    [ServiceContract]
    public interface IRawDataEraserService
    {
        [OperationContract]
        EraserOverviewDatagram GetCurrentSettings();
        
        [OperationContract]
        void UpdateSettings(EraserOverviewDatagram eraserOverviewDatagram);

        [OperationContract]
        void RunNow(RawDataCategoryDatagram rawDataEraserConfigurations);
    }
}
