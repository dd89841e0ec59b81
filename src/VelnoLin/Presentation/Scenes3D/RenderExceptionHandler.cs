/*
 * Routes exceptions raised on the 3D engine's render thread into the application log and a user
 * notification. The engine offers one static callback slot, so only one handler can be attached at
 * a time. AttachHandler refuses when the slot is taken, DetachHandler clears it only when it holds
 * this instance's callback, and OnRenderThreadException logs and then notifies.
 */
using System;
using VelnoLin.Tools.Exceptions;
using Evvovik.Quatato.Visualization;
using VelnoLin.Presentation.Scenes3D.Tools;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Presentation.Scenes3D
{
    /// <summary>
    /// This exception handler can be attached to exceptions of the 3d library from the render thread.
    /// It logs the exception and notifies the user.
    /// </summary>
    public class RenderExceptionHandler
    {
        public RenderExceptionHandler()
        {
            Logger = LoggerService.GetInstance().GetLogger(GetType());
        }

        protected ILogger Logger { get; private set; }

        public static bool IsHandlerAttached()
        {
            return RenderEngine.RenderThreadExceptionRaised != null;
        }

        public void AttachHandler()
        {
            if (IsHandlerAttached())
                throw new FenterixInvalidOperationException("A handler is already attached");

            Console.WriteLine(this + ": Adding Renderthread Exception Handler");
            // Plain assignment, not combination, so the slot holds exactly this instance's
            // callback.
            RenderEngine.RenderThreadExceptionRaised = new RenderEngine.RenderThreadExceptionHandler(OnRenderThreadException);
        }

        public void DetachHandler()
        {
            // Delegate equality compares target and method, so this fresh delegate matches only
            // one attached by this same instance; another instance's handler is left in place.
            if (RenderEngine.RenderThreadExceptionRaised != new RenderEngine.RenderThreadExceptionHandler(OnRenderThreadException))
                return;

            Console.WriteLine(this + ": Removing Renderthread Exception Handler");
            RenderEngine.RenderThreadExceptionRaised = null;
        }

        private void OnRenderThreadException(RenderEngine engine, Exception ex)
        {
            Logger.ErrorFormat("Exception in render thread: {0}", ex);
            RenderExceptionUserNotifier.NotifyUser();
        }
    }
}
