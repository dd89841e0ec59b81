/*
 * Names three interactor responses: no interest, a cursor change, or being responsible.
 */
namespace VelnoLin.Presentation.Model.Interaction
{
    public enum InteractorResponse
    {
        NoInterest,
        CursorChange,
        Responsible
    }
}
