using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Visualization;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;

namespace Evvovik.Quatato.Visualization.DX
{
	// The Direct3D half of RenderEngineDX. Direct3D is not part of this build (see D3DConfig.Direct3D.cs): the
	// device is an opaque block, the back buffer surface a block that keeps only its size (made in CreateBackBuffer,
	// dropped in ReleaseBackBuffer), no depth texture is created, a pass begins once the device exists and the
	// framebuffer has a size, and the draw calls draw nothing. The camera and framebuffer size of the last
	// OnSetupCamera are kept, so the conversions between world and framebuffer coordinates are computed for real.

	public partial class RenderEngineDX
	{
		private CompiledCamera m_Camera;
		private Dimension m_CameraFramebuffer;

		/// <summary>
		/// Sets up the shared device configuration once for the process, on the hidden device window that a zero
		/// hWnd asks for; <see cref="D3DDevice"/> is the configuration's opaque device. The maximum texture size is a
		/// Direct3D 9 device's usual one.
		/// </summary>
		public static unsafe void InitializeDirect3D(IntPtr hWnd)
		{
			if (IsDirect3DInitialized)
				return;
			if (hWnd == IntPtr.Zero)
			{
				DeviceContainer = new HwndSource(0, 0, 0, 0, 0, "Direct3D device", IntPtr.Zero);
				hWnd = DeviceContainer.Handle;
			}
			s_D3DConfig = new D3DConfig();
			s_D3DConfig.CreateD3D();
			s_pDevice = s_D3DConfig.CreateDevice((HWND__*)hWnd.ToPointer());
			s_maxTextureWidth = 8192;
			s_maxTextureHeight = 8192;
			IsDirect3DInitialized = true;
		}

		unsafe void ReleaseBackBuffer(object sender, EventArgs e)
		{
			Marshal.FreeHGlobal((IntPtr)RenderTargets[(int)RenderTargetUsage.BackBuffer]);
			RenderTargets[(int)RenderTargetUsage.BackBuffer] = null;
		}

		/// <summary>The back buffer surface of the framebuffer's size: a block of its width and height.</summary>
		unsafe void CreateBackBuffer(object sender, EventArgs e)
		{
			int* surface = (int*)Marshal.AllocHGlobal(2 * sizeof(int));
			surface[0] = Device.FramebufferDimension.X;
			surface[1] = Device.FramebufferDimension.Y;
			RenderTargets[(int)RenderTargetUsage.BackBuffer] = (IDirect3DSurface9*)surface;
		}

		void CreateDepthTexture()
		{
		}

		unsafe IDirect3DSurface9* GetBackSurface()
		{
			return RenderTargets[(int)RenderTargetUsage.BackBuffer];
		}

		/// <summary>The one surface that there is, the back buffer's.</summary>
		unsafe IDirect3DSurface9* GetFrontSurface()
		{
			return RenderTargets[(int)RenderTargetUsage.BackBuffer];
		}

		/// <summary>Nothing is drawn: a blank Bgr32 96-dpi bitmap of the surface's size (null for no surface).</summary>
		public static unsafe BitmapSource GetBitmapFromSurface(IDirect3DSurface9* pSurface)
		{
			if (pSurface == null)
				return null;
			int width = ((int*)pSurface)[0], height = ((int*)pSurface)[1];
			BitmapSource bitmap = BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null, new byte[width * height * 4], width * 4);
			bitmap.Freeze();
			return bitmap;
		}

		/// <summary>
		/// Begins a pass once the device exists and the framebuffer has a size, recreating the buffers when that
		/// size differs from the back buffer's.
		/// </summary>
		protected override unsafe bool BeginRendering(IRenderEngineLock engineLockToken, bool offscreen)
		{
			Dimension size = Device.FramebufferDimension;
			if (s_pDevice == null || size.X <= 0 || size.Y <= 0)
				return false;
			int* surface = (int*)GetBackSurface();
			if (surface == null || surface[0] != size.X || surface[1] != size.Y)
				RecreateBuffers();
			return true;
		}

		protected override void FinishRendering(IRenderEngineLock engineLockToken)
		{
		}

		public override void OnSetupCamera(IRenderEngineLock lockToken, CompiledCamera camera)
		{
			m_Camera = camera;
			m_CameraFramebuffer = Device.FramebufferDimension;
		}

		/// <summary>
		/// Framebuffer pixel (x, y) and depth (0..1) to world, through the inverse of the camera's
		/// view-projection transform; the Direct3D viewport is the framebuffer.
		/// </summary>
		public override Point3D FramebufferToWorld(Point3D viewportCoord)
		{
			Rect vp = new Rect(0, 0, m_CameraFramebuffer.X, m_CameraFramebuffer.Y);
			Point3D ndc = new Point3D(
				(viewportCoord.X - vp.X) / vp.Width * 2.0 - 1.0,
				1.0 - (viewportCoord.Y - vp.Y) / vp.Height * 2.0,
				viewportCoord.Z);
			Matrix3D inverse = m_Camera.ViewProjectionTransform;
			inverse.Invert();
			return inverse.Transform(ndc);
		}

		/// <summary>
		/// World to framebuffer pixel (x, y) and depth (0..1), through the camera's view-projection transform.
		/// </summary>
		public override Point3D WorldToFramebuffer(Point3D worldCoord)
		{
			Rect vp = new Rect(0, 0, m_CameraFramebuffer.X, m_CameraFramebuffer.Y);
			Point3D ndc = m_Camera.ViewProjectionTransform.Transform(worldCoord);
			return new Point3D(
				vp.X + (ndc.X + 1.0) / 2.0 * vp.Width,
				vp.Y + (1.0 - ndc.Y) / 2.0 * vp.Height,
				ndc.Z);
		}

		public override void RenderFilledCircle(Point3D center, Pen pen)
		{
		}

		public override void RenderFilledQuadrangle(Point3D center, Pen pen)
		{
		}

		public override void RenderScreenFilledQuadrangle(Point3D center, Pen pen)
		{
		}

		public override void RenderLine(Point3D start, Point3D end, Pen pen)
		{
		}

		public override void RenderLineSet(LineSetCLI lineset, Pen pen, Matrix3D modelToWorld)
		{
		}

		public override void RenderPolygon(PolygonCliFloat polygon, Pen pen, Matrix3D modelToWorld, RenderModes3D renderMode)
		{
		}

		public override void RenderLines(IList<Point3D> points, LineRenderMode mode, Pen pen)
		{
		}

		public override void RenderLines(IList<Point> points, LineRenderMode mode, Pen pen)
		{
		}

		public override void RenderTexture2D(Texture2D texture, Point3D p, Vector3D u, Vector3D v)
		{
		}

		public override void RenderTexture2D(Texture2D texture, Point3D p, Vector3D u, Vector3D v, TextureFilterType magInterpolation, TextureFilterType minInterpolation, TextureFilterType mipInterpolation)
		{
		}
	}
}
