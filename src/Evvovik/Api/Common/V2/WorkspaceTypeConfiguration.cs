using System;
using System.Collections.Generic;
using System.Windows;
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.MediaWorkspace;
using Assertion = Evvovik.Api.Common.V1.Assertion;

namespace Evvovik.Api.Common.V2
{
  /// <summary>
  /// A kind of workspace that a module registers with the workspace registrar: its name, title
  /// and icon, the view it shows, which media it takes, how high it ranks for a set of media in
  /// the open media control, and what happens when one closes.
  /// </summary>
  public sealed class WorkspaceTypeConfiguration
  {
    public WorkspaceTypeConfiguration(
      string logicalTypeName,
      string title,
      string workspaceIconResourceKey,
      Func<IWorkspaceController, FrameworkElement> viewFactory,
      Func<IReadOnlyCollection<IMediaContainer>, bool> canAddMedia,
      Func<IReadOnlyCollection<IMediaContainer>, int> getOpenInOrder,
      Action onClosed)
    {
      Assertion.NotNullOrWhiteSpace(logicalTypeName, nameof(logicalTypeName));
      Assertion.NotNull(viewFactory, nameof(viewFactory));
      Assertion.NotNull(canAddMedia, nameof(canAddMedia));
      Assertion.NotNull(getOpenInOrder, nameof(getOpenInOrder));
      Assertion.NotNull(onClosed, nameof(onClosed));
      this.LogicalTypeName = logicalTypeName;
      this.Title = title;
      this.WorkspaceIconResourceKey = workspaceIconResourceKey;
      this.ViewFactory = viewFactory;
      this.CanAddMedia = canAddMedia;
      this.GetOpenInOrder = getOpenInOrder;
      this.OnClosed = onClosed;
    }

    public string LogicalTypeName { get; private set; }
    public string Title { get; private set; }
    public string WorkspaceIconResourceKey { get; private set; }
    public Func<IWorkspaceController, FrameworkElement> ViewFactory { get; private set; }
    public Func<IReadOnlyCollection<IMediaContainer>, bool> CanAddMedia { get; private set; }
    public Func<IReadOnlyCollection<IMediaContainer>, int> GetOpenInOrder { get; private set; }
    public Action OnClosed { get; private set; }
  }
}
