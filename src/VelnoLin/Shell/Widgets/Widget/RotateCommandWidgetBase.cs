/*
 * Base for widgets that rotate the current media frame by a fixed angle that each subclass passes
 * in.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    public abstract class RotateCommandWidgetBase
        : CommandWidgets.CommandWidgetModelBase<IMediaFrameModel>
    {
        private readonly double _rotateAngle;

        protected RotateCommandWidgetBase(string id, WidgetCategoryModel category, double rotateAngle)
            : base(id, category)
        {
            _rotateAngle = rotateAngle;
        }

        /// <summary>
        /// Limits the widget to contexts implementing IRotatable, which both casts below rely on.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<System.Type> AcceptableContextTypes
        {
            get
            {
                return new[]
                {
                    typeof(IRotatable)
                };
            }
        }

        protected override bool CanExecuteCommand()
        {
            // The context decides whether the widget is enabled; for example, with an angle of 90
            // it is asked whether it can rotate by 90.
            return ((IRotatable)Context).CanRotateByAngle(_rotateAngle);
        }

        protected override void ExecuteCommand()
        {
            ((IRotatable)Context).RotateByAngle(_rotateAngle);
        }
    }
}
