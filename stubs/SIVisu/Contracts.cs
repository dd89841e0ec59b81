// Stand-in for the model contracts of the SIVisu visualization library. The project names these three
// interfaces only as media frame interfaces that a view can show (typeof in MediaFrameFactory); no model of
// the project implements them and nothing calls a member, so they are empty.
namespace SIVisu.Model.Contract.Specialization.OrthoPanorama
{
    /// <summary>The root model of an ortho panorama.</summary>
    public interface IOrthoPanoramaRootModel
    {
    }
}

namespace SIVisu.Model.Contract.Specialization.Volume.Segment
{
    /// <summary>The intersection of a volume segment with a view.</summary>
    public interface ISegmentIntersectionModel
    {
    }
}

namespace SIVisu.Model.Contract.Specialization.Volume.SegmentCaseConnection
{
    /// <summary>The connection of volume segments to a case.</summary>
    public interface ISegmentCaseConnectionModel
    {
    }
}
