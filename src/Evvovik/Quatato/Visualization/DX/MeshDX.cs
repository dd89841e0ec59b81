using System;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using log4net;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.CppLib;

namespace Evvovik.Quatato.Visualization.DX
{
	public partial class MeshDX : IDisposable
	{
		#region Constructors & Destructors
		/// <summary>
		/// The mesh pointer starts null, so Mesh returns null until it is set.
		/// </summary>
		public unsafe MeshDX(IDirect3DDevice9* pDevice)
		{
			m_pDevice = pDevice;
			m_pMesh = (ID3DXMesh*)0;
		}

		~MeshDX()
		{
			Dispose(false);
		}

		void DisposeInstance()
		{
			Release();
		}

		void Finalize0Instance()
		{
			Release();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns the Direct3D mesh representation.
		/// </summary>
		/// <value>The Direct3D mesh.</value>
		public unsafe ID3DXMesh* Mesh
		{
			get { return m_pMesh; }
		}
		#endregion

		#region Semi-Managed Dispose Pattern

		/// <summary>
		/// Restores the object to it's initial state.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Both branches call Release, so explicit disposal and finalization free the same
			// native mesh. Release must therefore tolerate running on the finalizer thread.
			if (disposing)
			{
				Release();
			}
			else
			{
				Release();
			}
		}

		/// <summary>
		/// Performs the necessary cleanup of the internal resources.
		/// </summary>
		public void Dispose()
		{
			try
			{
				// Important: the Dispose implementation in the MeshDX class must prevent the 
				// finalizer of that class from running by calling the GC::SuppressFinalize method, 
				// to avoid the overhead of the object's being finalized twice. 
				Dispose(true);
				// Suppressing finalization after Dispose(true) keeps the finalizer from calling
				// Release a second time. If Dispose(true) throws, this line is skipped and the
				// finalizer still runs.
				GC.SuppressFinalize(this);
			}
			finally
			{
				// no calling to parent dispose, as this is the finalizer for the chain
			}
		}

		#endregion // Semi-Managed Dispose Pattern

		#region unmanaged resources
		protected unsafe IDirect3DDevice9* m_pDevice = (IDirect3DDevice9*)0;	// d3d device
		protected unsafe ID3DXMesh* m_pMesh = (ID3DXMesh*)0;					// d3dx mesh
		#endregion // unmanaged resources
	}

	/// <summary>
	/// Direct3D mesh built from vertices with position and normal.
	/// </summary>
	public class MeshDXPosNormal : MeshDX
	{
		#region Constructors & Destructors
		public unsafe MeshDXPosNormal(IDirect3DDevice9* pDevice)
			: base(pDevice)
		{
		}

		#endregion

		#region Methods
		/// <summary>
		/// Sets the triangles.
		/// </summary>
		/// <param name="meshCli">The triangle mesh holding positions and normals.</param>
		public unsafe void SetData(TriangleMeshPosNormalFloatCli meshCli)
		{
			// 18 is 0x12, position plus normal. The vertex layout of the native mesh must match
			// this FVF.
			const int referenceKey = 18;   // D3DFVF_XYZ | D3DFVF_NORMAL
			SetData((CppRecord24*)meshCli.NativeObject, referenceKey);
		}

		#endregion
	}

	/// <summary>
	/// Maps TriangleMeshPosNormalTexCli to D3D.
	/// </summary>
	public class MeshDXPosNormalTex : MeshDX
	{
		#region Constructors & Destructors
		public unsafe MeshDXPosNormalTex(IDirect3DDevice9* pDevice)
			: base(pDevice)
		{
		}

		#endregion

		#region Methods
		/// <summary>
		/// Sets the triangles.
		/// </summary>
		/// <param name="meshCli">The triangle mesh holding positions, normals and texture coordinates.</param>
		public unsafe void SetData(TriangleMeshPosNormalTexFloatCli meshCli)
		{
			// 274 = 18 + 256: the position and normal flags plus one set of texture coordinates.
			int referenceKey = 274; // D3DFVF_XYZ | D3DFVF_NORMAL | D3DFVF_TEX1
			SetData((CppRecord25*)meshCli.NativeObject, referenceKey);
		}
		#endregion
	}
}
