using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Weak;
using log4net;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.CppLib;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization.DX
{
	public partial class RenderEngineDX : RenderEngine
	{
		#region ---------------- unmanaged D3D9|C# central interface

		/// <summary>
		/// Occurs when the Direct3D device is about to be reset.
		/// </summary>
		/// <remarks>
		/// A Direct3D device reset usually occurs when the Present method returns D3DERR_DEVICELOST
		/// because the render surface has been lost (e.g. since a monitor resolution change
		/// or switching between fullscreen and windowed mode). In this case the application
		/// should reset the Direct3D device and consider the rendering cycle skipped.
		/// </remarks>
		public static event EventHandler OnBeforeDeviceReset;

		/// <summary>
		/// Occurs after the Direct3D device has been reset.
		/// </summary>
		/// <remarks>
		/// A Direct3D device reset usually occurs when the Present method returns D3DERR_DEVICELOST
		/// because the render surface has been lost (e.g. since a monitor resolution change
		/// or switching between fullscreen and windowed mode). In this case the application
		/// should reset the Direct3D device and consider the rendering cycle skipped.
		/// </remarks>
		public static event EventHandler OnAfterDeviceReset;

		#endregion // unmanaged D3D9|C# central interface

		#region Static Members

		/// <summary>
		/// Runs once, on first use of the type. Dispatcher.CurrentDispatcher belongs to the calling
		/// thread, so UIDispatcher is the UI dispatcher only if that first use happens on the UI
		/// thread.
		/// </summary>
		static RenderEngineDX()
		{
			s_Logger = LogManager.GetLogger(typeof(RenderEngineDX));
			UseAsyncRendering = true;
			DeviceContainer = null;
			UIDispatcher = Dispatcher.CurrentDispatcher;
			// The font cache is given RenderFontCreator as the factory for its RenderFontDX
			// instances.
			s_FontCache = new RenderFontCache(RenderFontCreator);
		}

		/// <summary>
		/// Returns the initialized Direct3D device.
		/// </summary>
		/// <remarks>
		/// Information about Direct3D: http://msdn2.microsoft.com/en-us/library/ms799308.aspx
		/// </remarks>
		/// <value>The Direct3D device.</value>
		public static unsafe IDirect3DDevice9* D3DDevice
		{
			// Null until the shared device has been created. The constructor and OnInitialize both
			// refuse to work without it.
			get
			{
				return s_pDevice;
			}
		}

		public static ID3DConfig D3DConfig
		{
			get
			{
				return s_D3DConfig;
			}
		}

		#endregion // static Members

		#region Constructors & Destructor

		/// <exception cref="System.InvalidOperationException">The Direct3D device is not initialized.</exception>
		public unsafe RenderEngineDX(IRenderDevice device)
			: base(device)
		{
			// All instances draw through the single static device, so it must exist before any
			// engine is constructed.
			if (s_pDevice == null)
				throw new InvalidOperationException("Direct3D device is not initialized. InitializeDirect3D must be called once before using instances of RenderEngineDX.");
			m_OnBeforeDeviceResetHandler = new WeakEventHandler(ReleaseBackBuffer);
			m_OnAfterDeviceResetHandler = new WeakEventHandler(CreateBackBuffer);
			OnBeforeDeviceReset += m_OnBeforeDeviceResetHandler;
			OnAfterDeviceReset += m_OnAfterDeviceResetHandler;
		}

		/// <summary>
		/// Explicit disposal path. The instance leaves the static reset events before its native
		/// resources go, so a later reset does not reach it.
		/// </summary>
		void DisposeInstance()
		{
			OnBeforeDeviceReset -= this.m_OnBeforeDeviceResetHandler;
			OnAfterDeviceReset -= this.m_OnAfterDeviceResetHandler;
			Finalize0Instance();
		}

		/// <summary>
		/// Shared by both disposal paths. ResetDevice acts on the static configuration used by
		/// every engine instance, not just this one.
		/// </summary>
		unsafe void Finalize0Instance()
		{
			global::Module1.delete(m_pCurrentTransforms, 220);
			ReleaseBackBuffer(this, EventArgs.Empty);
			raise_OnBeforeDeviceReset(this, EventArgs.Empty);
			s_D3DConfig.ResetDevice();
			raise_OnAfterDeviceReset(this, EventArgs.Empty);
		}

		#endregion // Constructors & Destructor

		#region Buffers

		/// <summary>
		/// The texture used for storing the scene's depth buffer.
		/// </summary>
		public unsafe IDirect3DTexture9* D3DDepthTexture
		{
			get { return m_pd3DDepthTexture; }
		}

		/// <summary>
		/// The cached geometry buffer.
		/// </summary>
		public unsafe IDirect3DTexture9* GeometryBuffer
		{
			get { return m_geometryBuffer; }
		}

		/// <summary>
		/// The cached material buffer.
		/// </summary>
		public unsafe IDirect3DTexture9* MaterialBuffer
		{
			get { return m_materialBuffer; }
		}

		/// <summary>
		/// Denotes if the depth texture is used; changing the value recreates the depth texture.
		/// </summary>
		public bool UsesDepthTexture
		{
			get { return m_UsesDepthTexture; }
			set
			{
				// The field is written before CreateDepthTexture runs, so the recreation sees the
				// new value. Assigning the current value does nothing.
				bool oldValue = m_UsesDepthTexture;
				m_UsesDepthTexture = value;
				if (value != oldValue)
				{
					CreateDepthTexture();
				}
			}
		}

		#endregion // Buffers

		#region Implementation of RenderEngine

		/// <summary>
		/// Creates an engine specific 2D texture.
		/// </summary>
		/// <returns>Engine specific 2D texture.</returns>
		public override Texture2D CreateTexture2D()
		{
			// With Bgr32, only the SetData overload taking an ITransferFuncLutProvider<uint>
			// passes the format check. The ushort and byte overloads throw.
			return new Texture2DDX(TextureFormatType.Bgr32);
		}

		/// <summary>
		/// Sets async rendering mode.
		/// </summary>
		/// <param name="state">Enables or disables async rendering.</param>
		public override void SetAsyncRendering(bool state)
		{
			UseAsyncRendering = state;
		}

		/// <summary>
		/// Render clears this flag after every call, even one that caught an exception, so a
		/// request covers only the next pass.
		/// </summary>
		public override void SynchronizeNextRenderPass()
		{
			m_SynchronizeNextRenderPass = true;
		}

		public override void RenderLine(System.Windows.Point start, System.Windows.Point end, Evvovik.Quatato.Utilities.Pen pen)
		{
			// The dimensions are read once, so both endpoints are converted against the same
			// snapshot.
			RenderDeviceDimensions dim = m_Scene.RenderDevice.RendertimeDimensions;

			Point3D startWorld = m_Scene.RenderDevice.CanvasPixelToWorld(start, dim, 0.5);
			Point3D endWorld = m_Scene.RenderDevice.CanvasPixelToWorld(end, dim, 0.5);
			RenderLine(startWorld, endWorld, pen);
		}


		/// <summary>
		/// Renders the specified text.
		/// </summary>
		public override unsafe void RenderText(string text, System.Windows.Point pos, Typeface typeface, double size, ArgbColor color, Matrix3D transformation)
		{
			// calculate font size in points to logical units. The font parameters are given in points
			// see http://support.microsoft.com/kb/74299/EN-US/
			// see http://msdn.microsoft.com/en-us/library/ms534425.aspx
			if (_logPixelsY == 0.0)
			{
				// LOGPIXELSY is read once per instance and cached in _logPixelsY. This needs
				// DeviceContainer to have been assigned, since it starts as null. The device
				// context is released right after the query.
				HWND__* hWnd = (HWND__*)DeviceContainer.Handle.ToPointer();
				HDC__* hDC = global::Module1.GetDC(hWnd);
				_logPixelsY = global::Module1.GetDeviceCaps(hDC, 90 /* LOGPIXELSY */);
				global::Module1.ReleaseDC(hWnd, hDC);
			}
			// Point (pt) is a physical measurement of 1/72 per inch. 
			int fontSize = global::Module1.MulDiv((int)size, (int)_logPixelsY, 72);

			// fontSize is in device pixels. At 96 dpi, 12 pt gives MulDiv(12, 96, 72) = 16; at 120
			// dpi it gives 20. The cast truncates first, so 10.5 pt counts as 10 pt.
			s_FontCache.GetFont(typeface, fontSize).RenderText(text, pos, color, transformation);
		}

		/// <summary>
		/// Renders the specified text.
		/// </summary>
		public override void RenderText(string text, System.Windows.Point pos, Typeface typeface, double size, ArgbColor color)
		{
			Matrix3D transform = new Matrix3D();
			RenderText(text, pos, typeface, size, color, transform);
		}

		/// <summary>
		/// Takes a screenshot of the current frame and returns it.
		/// </summary>
		public override unsafe BitmapSource RenderToBitmapSource(IRenderEngineLock lockToken, Vector screenOffset)
		{	
			// Pre render stuff
			double resolution = m_Scene.Resolution;
			// The offset is divided by the scene resolution. For example, an offset of (200, 100)
			// at resolution 0.5 gives shifts of 400 and 200.
			m_viewportShiftX = (float) (screenOffset.X / resolution);
			m_viewportShiftY = (float) (screenOffset.Y / resolution);
			// updateImageBuffer is false, so the screenshot pass does not refresh the displayed
			// image. The result is read from the back surface this pass just drew.
			this.RenderCore(lockToken, updateImageBuffer: false);

			// Render
			BitmapSource result = GetBitmapFromSurface(GetBackSurface());

			// Post render stuff
			m_viewportShiftX = 0; 
			m_viewportShiftY = 0;

			return result;
		}

		/// <summary>
		/// Gets the current bitmap from the Direct3D surface.
		/// </summary>
		/// <returns>The bitmap in the surface.</returns>
		public unsafe BitmapSource GetBitmapFromSurface()
		{
			// Reads the front surface, the one the displayed result comes from, without rendering
			// anything.
			return GetBitmapFromSurface(GetFrontSurface());
		}

		/// <summary>
		/// Saves a BMP image of the given surface to the specified file.
		/// </summary>
		/// <param name="pSurface">The surface to save.</param>
		/// <param name="filename">The name of the file to save.</param>
		public static unsafe void SaveBitmapFromSurface(IDirect3DSurface9* pSurface, string filename)
		{
			// Always writes BMP, whatever the file extension. FileMode.Create overwrites an
			// existing file.
			BitmapSource source = GetBitmapFromSurface(pSurface);
			BmpBitmapEncoder encoder = new BmpBitmapEncoder();
			FileStream stream = new FileStream(filename, FileMode.Create);
			encoder.Frames.Add(BitmapFrame.Create(source));
			encoder.Save(stream);
			stream.Close();
		}

		protected static ILog Logger
		{
			get { return s_Logger; }
		}

		/// <exception cref="System.InvalidOperationException">Direct3D device is not initialized.</exception>
		protected override unsafe void OnInitialize()
		{
			if (s_pDevice == null)
			{
				throw new InvalidOperationException("Direct3D device is not initialized. InitializeDirect3D must be called once before using instances of RenderEngineDX.");
			}
			Startup();
		}

		protected override void OnDeinitialize()
		{
			Shutdown();
		}

		/// <summary>
		/// Listeners get OnBeforeDeviceReset while the old device state still exists, and
		/// OnAfterDeviceReset only once ResetDevice has returned. Both events are static, so every
		/// subscriber hears each reset, whichever engine triggered it.
		/// </summary>
		protected virtual void OnReset()
		{
			Logger.Debug("OnReset()");
			raise_OnBeforeDeviceReset(this, EventArgs.Empty);

			s_D3DConfig.ResetDevice();

			raise_OnAfterDeviceReset(this, EventArgs.Empty);
		}

		/// <summary>
		/// Recreate the textures to the current size.
		/// </summary>
		protected void RecreateBuffers()
		{
			// Release comes first, so the old and new buffers never exist at the same time.
			ReleaseBackBuffer(this, EventArgs.Empty);
			CreateBackBuffer(this, EventArgs.Empty);
		}

		protected override void PostFinishRendering(IRenderEngineLock engineLockToken, bool updateImageBuffer)
		{
		}

		protected static RenderFont RenderFontCreator(Typeface typeface, int size)
		{
			s_Logger.Info("Creating font " + typeface.FontFamily.Source + " Size: " + size);
			return new RenderFontDX(typeface, size);
		}


		/// <summary>
		/// Does some platform specific stuff with the device state check result
		/// </summary>
		/// <param name="offscreen">Flag indicating that the rendering result is not transferred to the screen.</param>
		/// <returns>false, if we cannot render in the current device state</returns>
		protected virtual bool HandleDeviceState(bool offscreen)
		{
			// The cast to uint lets the HRESULTs compare against the hex literals, which would be
			// negative as int. Lost, hung, removed, internal-error and out-of-memory states skip
			// the pass. DEVICENOTRESET resets the device and then allows rendering. Every other
			// code, success included, allows rendering.
			uint result = (uint)s_D3DConfig.CheckDeviceState();
			switch (result)
			{
				case 0x88760868: //D3DERR_DEVICELOST
				case 0x88760827: //D3DERR_DRIVERINTERNALERROR
				case 0x88760874: //D3DERR_DEVICEHUNG
				case 0x88760870: //D3DERR_DEVICEREMOVED
				case 0x8876017C: //D3DERR_OUTOFVIDEOMEMORY
					return false;
				case 0x88760869: //D3DERR_DEVICENOTRESET
					OnReset();
					return true;
				default:
					return true;
			}
		}

		#region Big Rendering Routine
		/// <summary>
		/// Renders the scene.
		/// </summary>
		public override void Render()
		{
			// Silently does nothing until the infrastructure is ready and the engine is
			// initialized.
			if (!IsInfrastructureReady() || State != InitializationState.Initialized)
				return;

			IRenderEngineLock lockToken = null;
			try
			{
				// The lock is held across both notifications and RenderCore. Both notifications
				// carry the same logical time, so they bracket exactly one pass.
				lockToken = this.GetExclusiveAccess();
				
				TimeSpan now = Device.LogicalTime;

				NotifyRenderingStateChangingDuringExclusiveAccess(lockToken, RenderingStateChangingEventArgs.RenderingState.Idle, m_Scene, now);

				// This is a UI initiated re-draw request.
				RenderCore(lockToken, updateImageBuffer: true);

				NotifyRenderingStateChangingDuringExclusiveAccess(lockToken, RenderingStateChangingEventArgs.RenderingState.Finished, m_Scene, now);
			}
			catch (Exception exc)
			{
				// Exceptions never leave Render. They go to RenderThreadExceptionRaised when a
				// handler exists; otherwise they are only logged.
				Logger.ErrorFormat("Explicit RenderEngineDX::Render() call caught an unhandled exception. Exception details:\n{0}", exc);
				if (RenderThreadExceptionRaised != null)
					RenderThreadExceptionRaised(this, exc);
				else
					Logger.Warn("The exception will be ignored since no exception handler was installed.");
			}
			finally
			{
				// The lock is released on every path, including after an exception.
				if (lockToken != null)
					lockToken.Dispose();
			}

			m_SynchronizeNextRenderPass = false;
		}
		#endregion

		public override int GetMaxSupportedTextureWidth()
		{
			return MaxSupportedTextureWidth;
		}

		public override int GetMaxSupportedTextureHeight()
		{
			return MaxSupportedTextureHeight;
		}

		public static bool UseAsyncRendering { get; set; }
		/// <summary>
		/// These return zero while s_maxTextureWidth and s_maxTextureHeight have not been set.
		/// </summary>
		internal static int MaxSupportedTextureWidth { get { return (int)s_maxTextureWidth; } }
		internal static int MaxSupportedTextureHeight { get { return (int)s_maxTextureHeight; } }

		/// <summary>
		/// Performs the necessary cleanup of the internal resources.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Both branches end in base.Dispose through finally, so base cleanup runs even if the
			// native release throws. Only the disposing branch detaches the reset handlers.
			if (disposing)
			{
				//unmanaged code
				try
				{
					DisposeInstance();
				}
				finally
				{
					//the parent class' release method, which release internal resources via Dispose()
					base.Dispose(disposing);
				}
			}
			else
			{
				//unmanaged code
				try
				{
					Finalize0Instance();
				}
				finally
				{
					//the parent class' release method, which release internal resources via Dispose()
					base.Dispose(disposing);
				}
			}
		}
		#endregion // Implementation of RenderEngine

		#region Private members

		/// <summary>
		/// Indexes of the render targets inside the RenderTargets array.
		/// </summary>
		/// Ordinary render passes draw to the back buffer (index 0 == BackBuffer);
		/// the result is displayed reading from the front buffer.
		/// 
		/// These enum values are used as indexes inside the RenderTargets array and _should_not_be_changed_!
		private enum RenderTargetUsage { BackBuffer = 0, FrontBuffer = 1 }

		#endregion // Private members

		#region unmanaged resources

		/// <summary>
		/// Delegate used for rendering lines.
		/// </summary>
		public RenderLinesDelegate RenderingLines;

		/// <summary>
		/// Denotes if Direct3D has been initialized.
		/// </summary>
		public static bool IsDirect3DInitialized = false;

		/// <summary>
		/// The current transformations.
		/// </summary>
		protected unsafe TransformsContainer* m_pCurrentTransforms;

		// logging support
		protected static ILog s_Logger = null;

		// number of render targets
		private static int NumRenderTargets = 2;

		// dx device interface
		protected static ID3DConfig s_D3DConfig = null; 
		/// <summary>
		/// Static and shared by every engine instance. Zero means the device is not initialized.
		/// </summary>
		protected static unsafe IDirect3DDevice9* s_pDevice = (IDirect3DDevice9*)0;
		protected static uint s_maxTextureWidth = 0;
		protected static uint s_maxTextureHeight = 0;

		protected static HwndSource DeviceContainer = null; 
		
		/// <summary>
		/// The cached geometry buffer.
		/// </summary>
		protected unsafe IDirect3DTexture9* m_geometryBuffer = (IDirect3DTexture9*)0;

		/// <summary>The cached material buffer.
		/// </summary>
		protected unsafe IDirect3DTexture9* m_materialBuffer = (IDirect3DTexture9*)0;

		/// <summary>
		/// Font cache.
		/// </summary>
		protected static RenderFontCache s_FontCache;

		private WeakEventHandler m_OnBeforeDeviceResetHandler;
		private WeakEventHandler m_OnAfterDeviceResetHandler;

		/// <summary>
		/// The surface used for the depth buffer.
		/// </summary>
		protected unsafe IDirect3DSurface9* m_pd3dDepthSurface = (IDirect3DSurface9*)0;

		/// <summary>
		/// The texture used for storing the scene's depth buffer in it's alfa channel.
		/// </summary>
		protected unsafe IDirect3DTexture9* m_pd3DDepthTexture = (IDirect3DTexture9*)0;

		/// <summary>
		///  Denotes if the rendering devices depth texture should be used as geometryBuffer.
		/// </summary>
		protected bool m_UsesDepthTexture = false;

		/// <summary>
		/// Offset used for screenshots.
		/// </summary>
		protected float m_viewportShiftX = 0;
		/// <summary>
		/// Offset used for screenshots.
		/// </summary>
		protected float m_viewportShiftY = 0;
		/// <summary>
		/// Array holding all rendertargets.
		/// </summary>
		/// <remarks>
		/// This array is indexed by <see cref="RenderTargetUsage"/> enumeration values
		/// and _must_ _not_ be changed!!!!
		/// </remarks>
		private unsafe IDirect3DSurface9*[] RenderTargets = new IDirect3DSurface9*[NumRenderTargets];

        /// <summary>
        /// Flag requesting that the next render pass is synchronized.
        /// </summary>
		protected bool m_SynchronizeNextRenderPass = false;
        /// <summary>
        /// Flag indicating if the image should be updated to the front buffer.
        /// </summary>
		protected bool m_SuppressImageUpdate = false;

		// Interface for line drawing
		protected unsafe ID3DXLine* m_pd3dxLine = (ID3DXLine*)0;

		/// <summary>
		/// Zero means LOGPIXELSY has not been queried yet (see RenderText).
		/// </summary>
		protected double _logPixelsY = 0;

		private static Dispatcher s_UIDispatcher;
		#endregion // unmanaged resources

		#region Event Raisers
		/// <summary>
		/// The delegate is copied to a local before the null check. An unsubscribe on another
		/// thread between check and call therefore cannot cause a null invocation.
		/// </summary>
		protected static void raise_OnBeforeDeviceReset(object value0, EventArgs value1)
		{
			//readonly copy
			EventHandler temp = OnBeforeDeviceReset;
			if (temp != null)
			{
				temp(value0, value1);
			}
		}
		protected static void raise_OnAfterDeviceReset(object value0, EventArgs value1)
		{
			//readonly copy
			EventHandler temp = OnAfterDeviceReset;
			if (temp != null)
			{
				temp(value0, value1);
			}
		}
		#endregion

		protected static Dispatcher UIDispatcher
		{
			get { return s_UIDispatcher; }
			set { s_UIDispatcher = value; }
		}  

		public static void Startup()
		{
		}

		public static void Shutdown()
		{
		}

		public override void PrepareForApplicationShutdown()
		{
		}
	}
}
