using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions;
using Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement;

namespace Evvovik.Api.Planning.V4.Runtime.QueryService
{
	/// <summary>
	/// Contains information about an opened workspace.
	/// </summary>
	public sealed class OpenWorkspaceInfo
	{
		/// <summary>
		/// Only a weak reference is held, so this info object does not keep the workspace model
		/// alive after the host closes it.
		/// </summary>
		private readonly WeakReference<IMediaWorkspaceModel> _workspaceModel;

		internal OpenWorkspaceInfo(IMediaWorkspaceModel workspaceModel)
		{
			_workspaceModel = new WeakReference<IMediaWorkspaceModel>(workspaceModel);

			LogicalTypeName = workspaceModel.LogicalTypeName;

			// The media GUIDs are copied into a list at construction, so this is a snapshot and
			// later changes to the workspace are not reflected.
			Media = workspaceModel.Media.Select(it => it.Guid).ToList();
		}

		/// <summary>
		/// Logical name (LogicalTypeName in CX) of the workspace.
		/// </summary>
		public string LogicalTypeName { get; private set; }

		/// <summary>
		/// List of media GUIDs of the media currently represented by the workspace.
		/// </summary>
		public IEnumerable<Guid> Media { get; private set; }

		/// <summary>
		/// Tries to get the actual workspace view reference stored in <see cref="OpenWorkspaceInfo"/>. 
		/// </summary>
		/// <typeparam name="TWorkspaceView">Expected type of the opened workspace (for casting purposes).</typeparam>
		/// <returns>The actual workspace view for usage with the opened workspace. Is null if no workspace is opened or the given type is wrong.</returns>
		public TWorkspaceView TryGetToWorkspaceView<TWorkspaceView>() where TWorkspaceView : System.Windows.UIElement
		{
			IMediaWorkspaceModel model;
			// The model may have been collected since construction, in which case no view can be
			// returned.
			if (!_workspaceModel.TryGetTarget(out model))
			{
				return null;
			}

			// Only wrapping workspace models can supply a view; any other model type yields null,
			// not an exception.
			var wrappingModel = model as WrappingWorkspaceModel;
			if (wrappingModel == null)
			{
				return null;
			}

			// The "as" cast returns null when the view is not of the requested type.
			return wrappingModel.TryGetWorkspaceView() as TWorkspaceView;
		}
	}
}
