/*
 * Aspect for media elements with a readable and writable color.
 */
using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaAspects
{
    public interface IContainsColor
    {
        Color Color { get; set; }
    }
}
