/*
 * The two reported states; Active is 0 and therefore the default.
 */
namespace VelnoLin.Business.Model.Contracts.UserIdleStateDetector
{
    public enum UserIdleDetectionState
    {
        Active,
        Idle
    }
}
