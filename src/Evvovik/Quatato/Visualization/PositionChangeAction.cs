/*
 * Undoable position change for an IPosition3D target. Do records the target's current position and
 * applies the new one, Undo restores the recorded position, and Redo repeats Do. Changes to a 2D
 * slice focus point go on the Navigate stack; all others go on the Undo stack.
 */
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using static Evvovik.Quatato.Domain.Actions;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
	public class PositionChangeAction : ActionBase
	{
		#region Fields
		protected readonly FenterixWeakReference<IPosition3D> _target;
		protected Point3D m_DoPosition;
		protected Point3D m_UndoPosition;
		#endregion

		#region Constructors

		public PositionChangeAction(IPosition3D target, Point3D newPos)
		{
			// Do and Undo do nothing when Target yields null.
			_target = new FenterixWeakReference<IPosition3D>(target);
			m_DoPosition = newPos;
		    if (target is SceneModelFocusPoint2DSlice)
		    {
                StackType = ActionStackType.Navigate;
            }
		    else
		    {
                StackType = ActionStackType.Undo;
            }
		}

		#endregion

		#region Functions, ActionBase

		protected override void OnDo()
		{
			var target = _target.Target;
			if (target != null)
			{
				m_UndoPosition = target.Position;
				_target.Target.Position = m_DoPosition;
			}
		}

		protected override void OnRedo()
		{
			OnDo();
		}

		protected override void OnUndo()
		{
			var target = _target.Target;
			if (target != null)
			{
				// Capturing the current position here lets a later Redo reapply whatever the
				// target held at undo time.
				m_DoPosition = target.Position;
				_target.Target.Position = m_UndoPosition;
			}
		}

		#endregion
	}
}
