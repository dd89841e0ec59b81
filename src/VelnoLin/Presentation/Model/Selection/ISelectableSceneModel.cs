/*
 * Extends IHitTestPoint2D with an untyped TargetDomainObject property; callers must cast it.
 */
using VelnoLin.Presentation.Common.Contracts;

namespace VelnoLin.Presentation.Model.Selection
{
    public interface ISelectableSceneModel : IHitTestPoint2D
    {
        object TargetDomainObject { get; }
    }
}
