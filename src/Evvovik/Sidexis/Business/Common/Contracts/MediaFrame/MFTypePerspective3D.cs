/*
 * Frame type tagged with persistence ID View3D; only this assembly or derived classes may
 * construct it.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Data.Dto;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    [PersistenceID("View3D")]
    public class MFTypePerspective3D : MFType
    {
        protected internal MFTypePerspective3D()
        { }
    }
}
