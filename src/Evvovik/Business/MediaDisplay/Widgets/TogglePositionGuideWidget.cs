/*
 * Toggle widget for position guide annotations in a 3D imaging workspace. Its checked state is
 * true only when every position guide annotation across all media frames is visible. Executing the
 * command writes that checked state into the workspace's IsAnnotationHidden flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Business.MediaDisplay.Widgets
{
    public class TogglePositionGuideWidget : ToggleCommandWidgetModelBase<IMediaWorkspaceModel>
    {
        public TogglePositionGuideWidget(WidgetCategoryModel category) : base(SidexisWidgetIds.TogglePositionGuide, category)
        {
        }

        public override IEnumerable<Type> AcceptableContextTypes => new List<Type>() {typeof(IImaging3DWorkspace)};

        /// <summary>
        /// With no context the result is false. A workspace with no position guide annotations
        /// gives All over an empty list, which is true, so the widget shows checked.
        /// </summary>
        public override bool IsChecked => Imaging3DWorkspace?
                                              .MediaFrames
                                              .SelectMany(i => i.Annotations.Where(x => x.IsPositionGuideAnnotation()))
                                              .ToList()
                                              .All(i => !i.IsHidden)
                                          ?? false;

        private IImaging3DWorkspace Imaging3DWorkspace => Context as IImaging3DWorkspace;

        #region Overrides of CommandWidgetModelBase
        protected override bool CanExecuteCommand()
        {
            return Imaging3DWorkspace?.MediaFrames != null;
        }

        protected override void ExecuteCommand()
        {
            // When the guides are all visible (checked), this sets the flag to true; otherwise it
            // sets it to false.
            Imaging3DWorkspace.IsAnnotationHidden = IsChecked;
            UpdateWidgetCommand?.InvokeIfNotNull();
        }
        #endregion Overrides of CommandWidgetModelBase
    }
}
