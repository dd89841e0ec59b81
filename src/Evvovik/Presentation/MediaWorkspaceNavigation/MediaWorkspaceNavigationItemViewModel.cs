/*
 * Wraps a media workspace model as one entry in the workspace navigation list, exposing an icon,
 * the model's title and the state of the entry's close action. The title is read live from the
 * model on every get. The close-enabled flag and the disabled-close tooltip notify bindings when
 * they change through CompareSetRaiseProperty. The normal close tooltip is loaded lazily from the
 * module's resources.
 */
#region Using

using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.MediaWorkspaceNavigation.Resources.Properties;
using Evvovik.Presentation.MediaDisplay.Contracts;


#endregion

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
  #region Using

  #endregion

  public class MediaWorkspaceNavigationItemViewModel : ViewModelBase, IMediaWorkspaceNavigationItemViewModel, IReadOnlyViewModel<IMediaWorkspaceModel>
  {
    #region Fields

    /// <summary>
    /// Starts true, so close is offered until a caller turns it off.
    /// </summary>
    private bool _isCloseEnabled = true;
    private string _disabledToolTip;
    private string _closeWorkspaceToolTip;

    #endregion

    #region Properties
    public MediaWorkspaceNavigationItemViewModel(IMediaWorkspaceModel mediaWorkspaceModel, Uri icon)
    {
      Icon = icon;
      Model = mediaWorkspaceModel;
    }

    public Uri Icon { get; private set; }

    public string Title
    {
      // Read from the model on each access with null passed as the fallback, and no change
      // notification is raised here for Title.
      get { return Model.GetValueOrDefault(i => i.Title, null); }
    }

    public bool IsCloseEnabled
    {
      get { return _isCloseEnabled; }
      set { CompareSetRaiseProperty(ref _isCloseEnabled, value, () => IsCloseEnabled); }
    }

    public string CloseWorkspaceToolTip
    {
      get
      {
        // On first read the resource string is fetched and cached; a null or empty cached value is
        // fetched again on the next read.
        if(String.IsNullOrEmpty(_closeWorkspaceToolTip))
        {
          _closeWorkspaceToolTip = Resources.CloseWorkspaceToolTip;
        }
        return _closeWorkspaceToolTip;
      }
    }

    public string CloseWorkspaceDisabledToolTip
    {
      get { return _disabledToolTip; }
      set { CompareSetRaiseProperty(ref _disabledToolTip, value, () => CloseWorkspaceDisabledToolTip); }
    }
    #endregion Properties

    #region Contracts

    #region Implementation of IReadOnlyViewModel<out IMediaWorkspaceModel>

    /// <summary>
    /// Set only by the constructor, so the private setter keeps the wrapped model fixed for this
    /// item's lifetime.
    /// </summary>
    public IMediaWorkspaceModel Model { get; private set; }

    #endregion Implementation of IReadOnlyViewModel<out IMediaWorkspaceModel>

    #endregion Contracts
  }
}
