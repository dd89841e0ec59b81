using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Presentation.Model.Contracts.IDataTypes
{
    /// <summary>
    /// Adapts a mesh model for the 3D scenes; Initialize loads the mesh and converts it.
    /// </summary>
    public interface IMeshModelAdapter : IDataAdapter<IMeshModel>
    {
    }
}
