/*
 * Base class for payloads that describe media to display, with an optional workspace selection
 * strategy. Subclasses supply the media through GetMediaToDisplay. A background thread can block
 * in WaitFor until another party calls Signal to mark the display as finished.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Extensions.Threading;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public abstract class DisplayPayload
    {
        /// <summary>
        /// The event starts unsignalled and stays set once Signal has run, so any WaitFor after
        /// Signal returns at once.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);

        protected DisplayPayload(IMediaWorkspaceSelectionStrategy workspaceSelectionStrategy = null)
        {
            WorkspaceSelectionStrategy = workspaceSelectionStrategy;
        }

        public IMediaWorkspaceSelectionStrategy WorkspaceSelectionStrategy { get; }
        public IReadOnlyList<IMediaSummaryContainer> MediaToDisplay => GetMediaToDisplay();

        protected abstract IReadOnlyList<IMediaSummaryContainer> GetMediaToDisplay();

        public void WaitFor()
        {
            EnsureThreadIsNotUiThread();
            _waitEvent.WaitOne();
        }

        public void Signal()
        {
            _waitEvent.Set();
        }

        private static void EnsureThreadIsNotUiThread()
        {
            // IsDispatchRequired is true when the caller is not on the UI thread, which is the
            // allowed case; on the UI thread WaitFor throws instead of blocking.
            if (new UIDispatcherContext().IsDispatchRequired)
            {
                return;
            }

            throw new Exception("Waiting for the display media operation to be finished is only possible from non-UI threads.");
        }
    }
}
