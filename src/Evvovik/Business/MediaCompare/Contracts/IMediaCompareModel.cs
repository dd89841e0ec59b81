/*
 * Defines the contract for a media comparison workspace: toggleable focus synchronization, a
 * write-only visible frame count, a frame-registration reset and a visualization category enum.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using System;

namespace Evvovik.Business.MediaCompare.Contracts
{
	public enum VisualizationCategory
	{
		/// <summary>
		/// Undefined is the zero value, so an unassigned category reads as Undefined.
		/// </summary>
		Undefined	= 0,
		Volume		= 1,
		Raster      = 2
	}

	public interface IMediaCompareModel : IMediaWorkspaceModelInternal, IDynamicMediaWorkspaceBase, IMediaWorkspacePrototype
	{
		void ToggleSynchronizeFocus();
		bool IsFocusSynchronized { get; }

		/// <summary>
		/// The Action is get-only, so callers read it and invoke it rather than subscribing to it
		/// as an event.
		/// </summary>
		Action VisibleElementsChanged { get; }

		/// <summary>
		/// The number of frames that the view shows.
		/// </summary>
		int ElementsVisible { set; }

		void ResetFrameRegistration();
	}
}
