/*
 * Template descriptor with a media category, a classification and a logical name; IsViewset checks
 * whether the logical name marks a viewset.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IMediadescriptor
    {
        MediaCategory Category { get; set; }

        MediaClassification Classification { get; set; }

        string LogicalName { get; set; }
    }
}
