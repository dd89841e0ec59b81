/*
 * Selection flag for items that a list can mark as chosen.
 */
namespace Evvovik.Presentation.Export.Util
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
