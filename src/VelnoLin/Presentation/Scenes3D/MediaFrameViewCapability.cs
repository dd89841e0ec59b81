/*
 * Tries once, during construction, to start the Direct3D render engine and exposes the outcome as
 * a read-only flag that never changes afterwards. The constructor gets the logger first and then
 * calls TryInitialize. Any exception from the engine is logged at Info level and reported as false
 * rather than thrown.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Scenes3D.Contracts;
using Evvovik.Quatato.Visualization.DX;
using System;
using System.Windows;

namespace VelnoLin.Presentation.Scenes3D
{
    public class MediaFrameViewCapability : IMediaFrameViewCapability
    {
        private readonly ILogger _logger;
        private readonly bool _mediaFrameViewsAreAvailable;

        public MediaFrameViewCapability(ILoggerService loggerService)
        {
            // Must run before TryInitialize, whose catch block writes through this logger;
            // reversing the order would leave it null on failure.
            _logger = loggerService.GetLogger(GetType());
            _mediaFrameViewsAreAvailable = TryInitialize();
        }


        public bool MediaFrameViewsAreAvailable => _mediaFrameViewsAreAvailable;

        private bool TryInitialize()
        {
            // Stays false when Application.Current is null, so the engine is not started and the
            // capability reports unavailable.
            var result = false;
            try
            {
                var mainWindow = Application.Current;

                if (mainWindow != null)
                {
                    // no mainWindow -> design time -> no initialization needed
                    RenderEngineDX.InitializeDirect3D(IntPtr.Zero);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                _logger.Info("An error occurred during initialization of Direct3D, disabling rendering capability. Exception was: " + ex.Message);
            }
            return result;
        }
    }
}
