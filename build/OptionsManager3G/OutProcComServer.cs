using System;
using System.Runtime.InteropServices;
using System.Threading;

using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace SIDEXISNG
{
    /// <summary>
    /// The out-of-process COM server of the options manager: registers its class factory with COM, runs the
    /// thread's message loop while clients hold options manager objects, and ends when the last of them is
    /// released.
    /// </summary>
    public class OutProcComServer
    {
        private const uint WM_QUIT = 0x0012;

        /// <summary>
        /// Objects released by their COM clients are freed by the garbage collector only; collecting at this
        /// interval runs their finalizers, which unlock the server.
        /// </summary>
        private const int GARBAGE_COLLECTION_INTERVAL_MILLISECONDS = 5000;

        private readonly OptionsManager3GClassFactory _classFactory;
        private readonly ILogger _logger;
        private int _lockCount;
        private uint _mainThreadId;

        public OutProcComServer(OptionsManager3GClassFactory classFactory, ILoggerService loggerService)
        {
            _classFactory = classFactory;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// The running server; null while none runs in this process.
        /// </summary>
        public static OutProcComServer Instance { get; set; }

        /// <summary>
        /// Counts one more object in use.
        /// </summary>
        public int Lock()
        {
            return Interlocked.Increment(ref _lockCount);
        }

        /// <summary>
        /// Counts one object less; when none is left, the message loop ends.
        /// </summary>
        public int Unlock()
        {
            var count = Interlocked.Decrement(ref _lockCount);
            if (count == 0 && _mainThreadId != 0)
            {
                PostThreadMessage(_mainThreadId, WM_QUIT, UIntPtr.Zero, IntPtr.Zero);
            }
            return count;
        }

        /// <summary>
        /// Registers the class factory of the options manager's CLSID, serves its clients until their objects
        /// are released, and revokes the registration.
        /// </summary>
        public void Run()
        {
            _mainThreadId = GetCurrentThreadId();

            var clsid = typeof(OptionsManager).GUID;
            uint cookie;
            Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, _classFactory, Clsctx.LocalServer, REGCLS.MultipleUse | REGCLS.Suspended, out cookie));
            try
            {
                Marshal.ThrowExceptionForHR(CoResumeClassObjects());
                _logger.Info($"Class factory of {clsid:B} registered; serving clients.");

                using (new Timer(_ => GC.Collect(), null, GARBAGE_COLLECTION_INTERVAL_MILLISECONDS, GARBAGE_COLLECTION_INTERVAL_MILLISECONDS))
                {
                    Msg msg;
                    while (GetMessage(out msg, IntPtr.Zero, 0, 0) > 0)
                    {
                        TranslateMessage(ref msg);
                        DispatchMessage(ref msg);
                    }
                }
            }
            finally
            {
                CoRevokeClassObject(cookie);
                _logger.Info("Class factory revoked; all objects are released.");
            }
        }

        [DllImport("ole32.dll")]
        private static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.Interface)] IClassFactory pUnk, Clsctx dwClsContext, REGCLS flags, out uint lpdwRegister);

        [DllImport("ole32.dll")]
        private static extern int CoResumeClassObjects();

        [DllImport("ole32.dll")]
        private static extern int CoRevokeClassObject(uint dwRegister);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern int GetMessage(out Msg lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll")]
        private static extern bool TranslateMessage([In] ref Msg lpMsg);

        [DllImport("user32.dll")]
        private static extern IntPtr DispatchMessage([In] ref Msg lpMsg);

        [DllImport("user32.dll")]
        private static extern bool PostThreadMessage(uint idThread, uint msg, UIntPtr wParam, IntPtr lParam);
    }
}
