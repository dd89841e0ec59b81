using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Controls.Contracts;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The categories under which the workspaces are offered in the open-media control and the workspace
    /// navigation: the workspaces of the examination phase.
    /// </summary>
    public static class OpenMediaCategories
    {
        public static readonly WorkspaceCategoryInfo Exam = new WorkspaceCategoryInfo(Resources.Examination_Phase_Name, null, null, Phase.Exam.Key);
    }
}
