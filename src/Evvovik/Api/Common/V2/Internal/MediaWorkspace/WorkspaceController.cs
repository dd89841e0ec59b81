/*
 * Forwards Show and Close to delegates that WorkspaceFactory assigns after construction; calling
 * either before assignment throws a NullReferenceException.
 */
using System;
using Evvovik.Api.Common.V2.MediaWorkspace;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    internal class WorkspaceController : IWorkspaceController
    {
        public Action ShowAction { get; set; }
        public Action CloseAction { get; set; }

        public void Show() => ShowAction();

        public void Close() => CloseAction();
    }
}
