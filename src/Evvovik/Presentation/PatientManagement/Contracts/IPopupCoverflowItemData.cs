/*
 * One coverflow popup entry: a text label and a count.
 */
namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IPopupCoverflowItemData
    {
        string Content { get; set; }

        int Count { get; set; }
    }
}
