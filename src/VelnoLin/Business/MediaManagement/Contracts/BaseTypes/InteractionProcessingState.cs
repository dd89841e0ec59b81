/*
 * Three interaction phases, started, ongoing and finished, stored as 0 to 2.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    public enum InteractionProcessingState
    {
        INTERACTION_STARTED,
        INTERACTION_ONGOING,
        INTERACTION_FINISHED,
    }
}
