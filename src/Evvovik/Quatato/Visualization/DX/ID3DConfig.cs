using System;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// Device setup contract for the renderer. Members returning unmanaged pointers are unsafe, so
    /// callers must compile with unsafe code enabled; disposing releases what the implementation
    /// created.
    /// </summary>
    public interface ID3DConfig : IDisposable
    {
        /// <summary>
        /// Creates the d3 d.
        /// </summary>
        void CreateD3D();
        
        /// <summary>
        /// Creates the device.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        unsafe IDirect3DDevice9* CreateDevice(HWND__* hWnd);
        /// <summary>
        /// Managed Pool for D3D
        /// </summary>
        _D3DPOOL ManagedPoolFlag();
        /// <summary>
        /// Lockable flag for target
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool RenderTargetLockableFlag();
        /// <summary>
        /// Resets the device.
        /// </summary>
        uint ResetDevice();
        /// <summary>
        /// Checks the state of the device.
        /// </summary>
        uint CheckDeviceState();
        /// <summary>
        /// Texture usage flag
        /// </summary>
        uint TextureUsageFlag();
        /// <summary>
        /// Mesh Creation Flags
        /// </summary>
        uint MeshCreationFlags();
        /// <summary>
        /// Caps of the device
        /// </summary>
        unsafe _D3DCAPS9* D3DCaps();
        /// <summary>
        /// Minimum requirements supported Vertex shader version
        /// </summary>
        uint VertexShaderVersion();
        /// <summary>
        /// Minimum requirements supported Pixel shader version
        /// </summary>
        uint PixelShaderVersion();
    }
}
