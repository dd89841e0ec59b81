/*
 * Declares one WCF operation that moves a medium to the patient with the given key, returning a
 * bool.
 */
using VelnoLin.Data.Dto;
using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement.Contracts 
{
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMoveMediaDataService
    {
        [OperationContract]
        bool MoveMediaToPatient(MediaBaseDto mediaToMove, int targetPatientKey, bool isViewSetElement);
    }
}
