// Stand-in for the native Direct3D 9 / D3DX and Win32 types (global namespace) as the metadata of a C++/CLI
// assembly carries them. The renderer code holds them only as opaque pointers or passes enum values; there is
// no Direct3D here, so nothing is created, drawn or released through them. The enum values are those of the
// Direct3D 9 headers.

/// <summary>Direct3D 9 interface (opaque).</summary>
public struct IDirect3D9
{
}

/// <summary>Direct3D 9Ex interface (opaque).</summary>
public struct IDirect3D9Ex
{
}

/// <summary>Direct3D 9 device (opaque).</summary>
public struct IDirect3DDevice9
{
}

/// <summary>Direct3D 9Ex device (opaque).</summary>
public struct IDirect3DDevice9Ex
{
}

/// <summary>Direct3D 9 texture (opaque).</summary>
public struct IDirect3DTexture9
{
}

/// <summary>Direct3D 9 surface (opaque).</summary>
public struct IDirect3DSurface9
{
}

/// <summary>Direct3D 9 volume texture (opaque).</summary>
public struct IDirect3DVolumeTexture9
{
}

/// <summary>Direct3D 9 vertex buffer (opaque).</summary>
public struct IDirect3DVertexBuffer9
{
}

/// <summary>Direct3D 9 index buffer (opaque).</summary>
public struct IDirect3DIndexBuffer9
{
}

/// <summary>Direct3D 9 vertex declaration (opaque).</summary>
public struct IDirect3DVertexDeclaration9
{
}

/// <summary>D3DX mesh (opaque).</summary>
public struct ID3DXMesh
{
}

/// <summary>D3DX line drawer (opaque).</summary>
public struct ID3DXLine
{
}

/// <summary>D3DX font (opaque).</summary>
public struct ID3DXFont
{
}

/// <summary>D3DX sprite (opaque).</summary>
public struct ID3DXSprite
{
}

/// <summary>D3DX effect (opaque).</summary>
public struct ID3DXEffect
{
}

/// <summary>D3DX 4x4 matrix (opaque).</summary>
public struct D3DXMATRIX
{
}

/// <summary>D3DX 4-vector (opaque).</summary>
public struct D3DXVECTOR4
{
}

/// <summary>Direct3D 9 device capabilities (opaque).</summary>
public struct _D3DCAPS9
{
}

/// <summary>Direct3D 9 presentation parameters (opaque).</summary>
public struct _D3DPRESENT_PARAMETERS_
{
}

/// <summary>Win32 window handle (opaque).</summary>
public struct HWND__
{
}

/// <summary>Win32 device context handle (opaque).</summary>
public struct HDC__
{
}

/// <summary>Win32 module handle (opaque).</summary>
public struct HINSTANCE__
{
}

/// <summary>Direct3D 9 memory pools.</summary>
public enum _D3DPOOL
{
    D3DPOOL_DEFAULT = 0,
    D3DPOOL_MANAGED = 1,
}

/// <summary>Direct3D 9 surface formats.</summary>
public enum _D3DFORMAT
{
    D3DFMT_A8R8G8B8 = 21,
    D3DFMT_X8R8G8B8 = 22,
    D3DFMT_L8 = 50,
    D3DFMT_L16 = 81,
}

/// <summary>D3DX mesh creation options.</summary>
public enum _D3DXMESH
{
    D3DXMESH_MANAGED = 0x220,
}
