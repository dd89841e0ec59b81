using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// The tabs of the open media control: the model's suitable new workspaces, each with the name and icon
    /// registered for its type (workspaces without one are not offered), grouped into one phase a phase key in
    /// the order in which the model sorted them. Rebuilt whenever the model's list changes.
    /// </summary>
    public class OpenMediaViewModel : NotifyPropertyChangedBase
    {
        private readonly IOpenMediaModel _model;
        private readonly IUiResourceRegistrar _uiResourceRegistrar;
        private IReadOnlyList<OpenMediaPhaseViewModel> _phases;

        public OpenMediaViewModel(IOpenMediaModel model, IUiResourceRegistrar uiResourceRegistrar)
        {
            _model = model;
            _uiResourceRegistrar = uiResourceRegistrar;
            _model.PropertyChanged += OnModelPropertyChanged;
            _phases = BuildPhases();
        }

        public IReadOnlyList<OpenMediaPhaseViewModel> Phases => _phases;

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IOpenMediaModel.SuitableNewWorkspaces) || string.IsNullOrEmpty(e.PropertyName))
            {
                _phases = BuildPhases();
                RaisePropertyChanged(nameof(Phases));
            }
        }

        private IReadOnlyList<OpenMediaPhaseViewModel> BuildPhases()
        {
            return _model.SuitableNewWorkspaces
                .Select(info => new WorkspaceInfoDescriptionPair
                {
                    WorkspaceInfo = info,
                    Description = _uiResourceRegistrar.GetUiDescriptionSet<WorkspaceUiDescriptionSet>(info.TargetWorkspace.LogicalTypeName)
                })
                .Where(pair => pair.Description != null)
                .GroupBy(pair => pair.WorkspaceInfo.WorkspaceCategoryInfo.PhaseKey)
                .Select(group => new OpenMediaPhaseViewModel(
                    group.First().WorkspaceInfo.WorkspaceCategoryInfo,
                    group.Select(pair => new WorkspaceViewModel(pair.WorkspaceInfo, pair.Description, _model)).ToList()))
                .ToList();
        }
    }

    /// <summary>
    /// One tab of the open media control: a phase with the new workspaces listed in it.
    /// </summary>
    public class OpenMediaPhaseViewModel
    {
        public OpenMediaPhaseViewModel(WorkspaceCategoryInfo category, IReadOnlyList<WorkspaceViewModel> newWorkspaces)
        {
            Key = category.PhaseKey;
            Name = category.DisplayName;
            IconResourceKey = category.IconResourceKey;
            NewWorkspaces = newWorkspaces;
        }

        public string Key { get; }

        public string Name { get; }

        public string IconResourceKey { get; }

        public IReadOnlyList<WorkspaceViewModel> NewWorkspaces { get; }
    }

    /// <summary>
    /// A workspace button of the open media control. It is the default one when the model prefers it, enabled
    /// while the workspace can show the selected media, and opens the media in it.
    /// </summary>
    public class WorkspaceViewModel
    {
        private readonly IOpenMediaModel _model;

        public WorkspaceViewModel(ISuitableWorkspaceInfo workspaceInfo, WorkspaceUiDescriptionSet description, IOpenMediaModel model)
        {
            _model = model;
            WorkspaceInfo = workspaceInfo;
            Name = description.DisplayName;
            NameWithHyphen = description.NameWithHyphen ?? description.DisplayName;
            IconResourceKey = description.IconResourceKey;
            IconBrushResourceKey = description.IconBrushResourceKey;
            ToolTip = description.ToolTip;
            DisabledToolTip = description.DisabledToolTip ?? description.ToolTip;
        }

        public ISuitableWorkspaceInfo WorkspaceInfo { get; }

        public string Name { get; }

        public string NameWithHyphen { get; }

        public string IconResourceKey { get; }

        public string IconBrushResourceKey { get; }

        public string ToolTip { get; }

        public string DisabledToolTip { get; }

        public bool IsDefault => WorkspaceInfo.IsPrefered;

        public bool IsEnabled => WorkspaceInfo.IsSuitable();

        public void Open()
        {
            if (IsEnabled)
            {
                _model.Open(WorkspaceInfo);
            }
        }
    }
}
