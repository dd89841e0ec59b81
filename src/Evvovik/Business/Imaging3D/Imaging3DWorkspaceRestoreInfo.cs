/*
 * Holds a media frame list together with a layout mode, both as plain settable properties without
 * validation.
 */
using Evvovik.Business.Imaging3D.Contracts;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.Imaging3D
{
    internal class Imaging3DWorkspaceRestoreInfo
    {  
        public IEnumerable<IMediaFrameModel> MediaFrameModels { get; set; }
        public Imaging3DLayoutModus Modus { get; set; }
    }
}
