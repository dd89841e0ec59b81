/*
 * Outcomes of locker validation, where NoError is 0 and therefore the default value.
 */
namespace VelnoLin.Business.Model.Contracts.Locking
{
    // Used by: IServerModel.GetValidationState()
    public enum LockerValidationState
    {
        NoError,
        UnknownError,
        NoLocker,
        FailedManager,
        FailedService,
        NotRegistered
    }
}
