using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Visualization;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;

namespace Evvovik.Quatato.Visualization.DX
{
	// The Direct3D half of RenderEngineDX. Direct3D is not part of this build (see D3DConfig.Direct3D.cs): no
	// back buffer, depth texture or surface is created, a pass is never begun (BeginRendering gives false) and
	// the draw calls draw nothing. The camera of the last OnSetupCamera is kept, so the conversions between
	// world and framebuffer coordinates are computed for real.

	public partial class RenderEngineDX
	{
		private CompiledCamera m_Camera;

		/// <summary>
		/// Sets up the shared device configuration once for the process; without Direct3D the configuration
		/// creates no device, so <see cref="D3DDevice"/> stays null.
		/// </summary>
		public static unsafe void InitializeDirect3D(IntPtr hWnd)
		{
			if (IsDirect3DInitialized)
				return;
			s_D3DConfig = new D3DConfig();
			s_D3DConfig.CreateD3D();
			s_pDevice = s_D3DConfig.CreateDevice((HWND__*)hWnd.ToPointer());
			IsDirect3DInitialized = true;
		}

		void ReleaseBackBuffer(object sender, EventArgs e)
		{
		}

		void CreateBackBuffer(object sender, EventArgs e)
		{
		}

		void CreateDepthTexture()
		{
		}

		unsafe IDirect3DSurface9* GetBackSurface()
		{
			return null;
		}

		unsafe IDirect3DSurface9* GetFrontSurface()
		{
			return null;
		}

		/// <summary>No surface exists without Direct3D: gives null.</summary>
		public static unsafe BitmapSource GetBitmapFromSurface(IDirect3DSurface9* pSurface)
		{
			return null;
		}

		protected override bool BeginRendering(IRenderEngineLock engineLockToken, bool offscreen)
		{
			return false;
		}

		protected override void FinishRendering(IRenderEngineLock engineLockToken)
		{
		}

		public override void OnSetupCamera(IRenderEngineLock lockToken, CompiledCamera camera)
		{
			m_Camera = camera;
		}

		/// <summary>
		/// Framebuffer pixel (x, y) and depth (0..1) to world, through the inverse of the camera's
		/// view-projection transform.
		/// </summary>
		public override Point3D FramebufferToWorld(Point3D viewportCoord)
		{
			Rect vp = m_Camera.ViewPort;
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
			Rect vp = m_Camera.ViewPort;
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
