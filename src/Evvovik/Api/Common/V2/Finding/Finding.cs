using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Finding
{
  /// <summary>
  /// A finding on a media: who made it, what it says, when, and which teeth it concerns. Position
  /// is the focus point in the volume for findings made in a 3D or panorama view, else null.
  /// </summary>
  public class Finding
  {
    public Finding(Guid guid, IUserSummary responsibleDoctor, string title, string description, DateTime creationTimeStamp, Point3D? position, IEnumerable<string> anatomicRegions)
    {
      this.Guid = guid;
      this.ResponsibleDoctor = responsibleDoctor;
      this.Title = title;
      this.Description = description;
      this.CreationTimeStamp = creationTimeStamp;
      this.Position = position;
      // Copied, so the finding does not change with the collection it was built from.
      this.AnatomicRegions = anatomicRegions?.ToList() ?? new List<string>();
    }

    public Guid Guid { get; private set; }
    public IUserSummary ResponsibleDoctor { get; private set; }
    public string Title { get; private set; }
    public string Description { get; private set; }
    public DateTime CreationTimeStamp { get; private set; }
    public Point3D? Position { get; private set; }
    public IReadOnlyCollection<string> AnatomicRegions { get; private set; }
  }

  public interface IFindingGateway
  {
    IEnumerable<Finding> GetFindingsForMediaGuid(Guid mediaGuid);
  }

  /// <summary>
  /// Builds snapshots of frames that show a media the way one of its findings was made.
  /// </summary>
  public interface IMediaFrameForFindingFactory
  {
    bool CanCreateMediaFrameSnapshot(Guid media, Type mediaFrameSnapshotType);

    MediaFrame.MediaFrameSnapshot CreateMediaFrameSnapshot(Guid media, Finding finding);

    MediaFrame.RasterImageMediaFrameSnapshot CreateRasterImageMediaFrameSnapshot(Guid media, Finding finding);

    MediaFrame.PanoramaMediaFrameSnapshot CreatePanoramaMediaFrameSnapshot(Guid media, Finding finding);

    MediaFrame.Vol3DMediaFrameSnapshot CreateVol3DMediaFrameSnapshot(Guid media, Finding finding);

    MediaFrame.VolSliceMediaFrameSnapshot CreateVolSliceMediaFrameSnapShot(Guid media, Finding finding);

    MediaFrame.ThickSliceMediaFrameSnapshot CreateThickSliceMediaFrameSnapshot(Guid media, Finding finding);

    MediaFrame.CurvedSliceMediaFrameSnapshot CreateCurvedSliceMediaFrameSnapshot(Guid media, Finding finding);
  }
}
