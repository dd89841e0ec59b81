using VelnoLin.Tools.CppLib;

namespace Evvovik.Quatato.Visualization.DX
{
	// The Direct3D half of MeshDX. Direct3D is not part of this build (see D3DConfig.Direct3D.cs): no D3DX mesh
	// is created from the vertices (the mesh pointer stays null), so there is nothing to release.

	public partial class MeshDX
	{
		protected unsafe void SetData(CppRecord24* mesh, int fvf)
		{
		}

		protected unsafe void SetData(CppRecord25* mesh, int fvf)
		{
		}

		protected unsafe void Release()
		{
			m_pMesh = null;
		}
	}
}
