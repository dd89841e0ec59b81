using System;
using System.Collections.Generic;
using System.Windows;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.MediaSession
{
  /// <summary>
  /// The open media session at one moment: its workspaces and the current patient, if any.
  /// </summary>
  public class MediaSessionSnapshot
  {
    public MediaSessionSnapshot(Guid guid, string title, IReadOnlyCollection<MediaWorkspaceSnapshot> workspaces, IPatientSummary currentPatient)
    {
      this.Guid = guid;
      this.Title = title;
      this.Workspaces = workspaces;
      this.CurrentPatient = currentPatient;
    }

    public Guid Guid { get; private set; }
    public string Title { get; private set; }
    public IReadOnlyCollection<MediaWorkspaceSnapshot> Workspaces { get; private set; }
    public IPatientSummary CurrentPatient { get; private set; }
  }

  /// <summary>
  /// One open workspace and its frames.
  /// </summary>
  public class MediaWorkspaceSnapshot
  {
    public MediaWorkspaceSnapshot(Guid guid, IReadOnlyCollection<FrameInWorkspace> frames)
    {
      this.Guid = guid;
      this.Frames = frames;
    }

    public Guid Guid { get; private set; }
    public IReadOnlyCollection<FrameInWorkspace> Frames { get; private set; }
  }

  /// <summary>
  /// A frame and where it stands in its workspace.
  /// </summary>
  public class FrameInWorkspace
  {
    public FrameInWorkspace(MediaFrameSnapshot frame, Point position)
    {
      this.Frame = frame;
      this.Position = position;
    }

    public MediaFrameSnapshot Frame { get; private set; }
    public Point Position { get; private set; }
  }

  public interface IMediaSessionGateway
  {
    /// <summary>
    /// Null while no media session is open.
    /// </summary>
    MediaSessionSnapshot TryGetSessionSnapshot();
  }
}
