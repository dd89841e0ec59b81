using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    /// <summary>
    /// Publishes the patient notifications as patient events.
    /// </summary>
    public interface IPatientEventBridge : IEventBridge
    {
    }
}
