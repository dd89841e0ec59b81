using System.Runtime.InteropServices;

namespace SIDEXISNG
{
    /// <summary>
    /// Base of the objects that the out-of-process COM server hands out: each one holds a lock on the server
    /// while it lives, so that the server runs until the last of them is released by its client and collected.
    /// Without a running server (an object created in-process) nothing is locked.
    /// </summary>
    [ComVisible(false)]
    public class ReferenceCountedObject
    {
        public ReferenceCountedObject()
        {
            OutProcComServer.Instance?.Lock();
        }

        ~ReferenceCountedObject()
        {
            OutProcComServer.Instance?.Unlock();
        }
    }
}
