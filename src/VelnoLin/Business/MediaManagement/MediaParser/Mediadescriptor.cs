/*
 * Describes one kind of media by its logical name, together with its MediaCategory and
 * MediaClassification values.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class Mediadescriptor : IMediadescriptor
    {
        public string LogicalName { get; set; }
        public MediaCategory Category { get; set; }
        public MediaClassification Classification { get; set; }
    }
}
