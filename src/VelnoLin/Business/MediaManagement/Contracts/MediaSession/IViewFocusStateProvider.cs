/*
 * Reads and sets the view focus state, with a check on whether a state can be set.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public interface IViewFocusStateProvider
    {
        bool CanSetViewFocus(ViewFocusState info);
        void SetViewFocus(ViewFocusState info);
        ViewFocusState GetViewFocus();
    }
}
