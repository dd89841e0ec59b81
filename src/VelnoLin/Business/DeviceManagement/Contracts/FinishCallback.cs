using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Method to be passed to <see cref="IDeviceModelEx.DoScanWithCallbacks"/>.
    /// </summary>
    /// <param name="acquiredMedia">Each tuple contains one acquired medium and the guid of the order position to which it will be assigned.</param>
    /// <param name="proposedWorkspaceType">The workspace type which is deemed to be most fitting by the acquisition device.</param>
    /// <seealso cref="IDeviceModelEx.DoScanWithCallbacks"/>
    public delegate void FinishCallback(IList<Tuple<IMediaBaseModel, Guid>> acquiredMedia, string proposedWorkspaceType);
}
