/*
 * Offers a command that switches a 3D imaging workspace to one fixed layout mode, which each
 * subclass supplies through the constructor. The widget is ready only for IImaging3DWorkspace
 * contexts. It is executable only while the workspace's current mode differs from that target, and
 * running it calls ChangeModus with the target.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Imaging3D
{
	public abstract class ChangeViewModeWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
	{
		private readonly Imaging3DLayoutModus _imaging3DLayoutModus;

		protected ChangeViewModeWidget(WidgetCategoryModel category, Imaging3DLayoutModus imaging3DLayoutModus)
			: base(SidexisWidgetIds.ChangeViewMode, category)
		{
			_imaging3DLayoutModus = imaging3DLayoutModus;
		}

		public override System.Collections.Generic.IEnumerable<System.Type> AcceptableContextTypes
		{
			get
			{
				return new[] { typeof(IImaging3DWorkspace), };
			}
		}

		public override bool IsReadyForContext(IMediaWorkspaceModel context)
		{
			// Base readiness alone is not enough: the context must also match one of
			// AcceptableContextTypes.
			return base.IsReadyForContext(context) && AcceptableContextTypes.Any(it => it.IsInstanceOfType(context));
		}

		protected override bool CanExecuteCommand()
		{
			// When the layout already shows the target mode, this returns false, so the command is
			// disabled instead of reapplying the same mode.
			return this.Context is IImaging3DWorkspace && ((IImaging3DWorkspace)this.Context).Layout.Modus != _imaging3DLayoutModus;
		}

		protected override void ExecuteCommand()
		{
			((IImaging3DWorkspace)this.Context).ChangeModus(_imaging3DLayoutModus);
		}
	}
}
