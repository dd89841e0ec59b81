using System;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization.DX
{
    // The Direct3D half of the device configurations. Direct3D is not part of this build: no Direct3D
    // object or device is created (CreateDevice hands out an opaque block, made once, in the device's place), resets
    // and state checks report D3D_OK (0), and no shader model is available (version 0).

    public partial class D3DConfig
    {
        internal static readonly IntPtr OpaqueDevice = Marshal.AllocHGlobal(1);

        public virtual void CreateD3D()
        {
        }

        public virtual unsafe IDirect3DDevice9* CreateDevice(HWND__* hWnd)
        {
            return (IDirect3DDevice9*)D3DConfig.OpaqueDevice;
        }

        public virtual uint ResetDevice()
        {
            return 0;
        }

        public virtual uint CheckDeviceState()
        {
            return 0;
        }

        public virtual uint VertexShaderVersion()
        {
            return 0;
        }

        public virtual uint PixelShaderVersion()
        {
            return 0;
        }

        protected virtual void Shutdown()
        {
        }
    }

    public partial class D3DConfigEx
    {
        public virtual void CreateD3D()
        {
        }

        public virtual unsafe IDirect3DDevice9* CreateDevice(HWND__* hWnd)
        {
            return (IDirect3DDevice9*)D3DConfig.OpaqueDevice;
        }

        public virtual uint ResetDevice()
        {
            return 0;
        }

        public virtual uint CheckDeviceState()
        {
            return 0;
        }

        public virtual uint VertexShaderVersion()
        {
            return 0;
        }

        public virtual uint PixelShaderVersion()
        {
            return 0;
        }

        protected virtual void Shutdown()
        {
        }
    }
}
