/*
 * Snapshot of an open workspace. The logical type name and media GUIDs are copied at construction,
 * while the model itself is held only weakly, so this object does not keep it alive.
 * TryGetToWorkspaceView returns a view only while the model is still alive and is a
 * WrappingWorkspaceModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement;

namespace Evvovik.Api.Planning.V3.Runtime.QueryService
{
    public sealed class OpenWorkspaceInfo
    {
        private readonly WeakReference<IMediaWorkspaceModel> _workspaceModel;

        internal OpenWorkspaceInfo(IMediaWorkspaceModel workspaceModel)
        {
            _workspaceModel = new WeakReference<IMediaWorkspaceModel>(workspaceModel);
            LogicalTypeName = workspaceModel.LogicalTypeName;
            Media = workspaceModel.Media.Select(it => it.Guid).ToList();
        }

        public string LogicalTypeName { get; private set; }

        public IEnumerable<Guid> Media { get; private set; }

        public TWorkspaceView TryGetToWorkspaceView<TWorkspaceView>() where TWorkspaceView : UIElement
        {
            if (!_workspaceModel.TryGetTarget(out var it))
            {
                return default(TWorkspaceView);
            }
            if (!(it is WrappingWorkspaceModel wrappingWorkspaceModel))
            {
                return default(TWorkspaceView);
            }
            // The as cast yields null when the view is missing or is not of the requested type.
            return wrappingWorkspaceModel.TryGetWorkspaceView() as TWorkspaceView;
        }
    }
}
