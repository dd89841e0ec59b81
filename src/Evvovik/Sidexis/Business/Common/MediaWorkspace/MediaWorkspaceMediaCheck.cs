/*
 * Checks a list of media for an interrupted acquisition and, if any model has one, shows a single
 * confirmation warning that an incomplete volume is displayed.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Common.Resources.Properties;
using ConfirmMessage = VelnoLin.Business.Model.Contracts.Events.ConfirmMessage;


namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
  public class MediaWorkspaceMediaCheck
  {
    private readonly IConfirmMessageController _confirmMessageController;

    public MediaWorkspaceMediaCheck(IConfirmMessageController confirmMessageController)
    {
      _confirmMessageController = confirmMessageController;
    }

    public void CheckAcquisitionWasInterrupted(IList<IMediaBaseModel> media)
    {
      // Any stops at the first flagged model, and a null flag counts as false. An empty list shows
      // nothing, and several flagged models still produce only one message.
      if (media.Any(m => m.AcquisitionInfo.General.AcquisitionWasInterrupted.GetValueOrDefault()))
        _confirmMessageController.Show(new ConfirmMessage(Resources.Warning_IncompleteVolumeDisplayed, null));
    }
  }
}
