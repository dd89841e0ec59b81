/*
 * Drives zooming of a media frame from mouse input through a two-state machine that starts idle in
 * both the select and pre-create-object contexts. Middle-button down captures the mouse and
 * records the pointer Y. Each middle-button move then zooms about the canvas centre by the
 * vertical travel since the previous event. Middle-button up releases capture, refreshes the
 * affected scenes and returns to idle. Wheel events zoom about the pointer and stay idle.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System;

namespace VelnoLin.Presentation.Model.Interaction
{
   public class InteractorZoom : InteractorZoomBase
   {
      #region fields

      double _lastPos;
      #endregion

      #region constructor

      public InteractorZoom(PriorityInfo priority, VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel scene, Func<Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel, System.Windows.Rect> getRoiFunc = null) : base (priority, scene, getRoiFunc)
      {
         var idle = CreateState(new NoSpecificInteraction(), InteractorResponse.NoInterest, "idle");
         var zoom = CreateState(new NoSpecificInteraction(), InteractorResponse.Responsible, "zoom");

         SetInitialState(InteractionContexts.SelectContext, idle);
         SetInitialState(InteractionContexts.PreCreateObjectContext, idle);

         CreateTransition(idle, zoom, (MouseEvent e) => e.Type == MouseEventType.Down && e.Button == MouseButtonType.Mid, Start);
         CreateTransition(zoom, zoom, (MouseEvent e) => e.Type == MouseEventType.Move && e.Button == MouseButtonType.Mid, DragZoom);
         CreateTransition(zoom, idle, (MouseEvent e) => e.Type == MouseEventType.Up && e.Button == MouseButtonType.Mid, Finish);

         CreateTransition(idle, idle, (MouseEvent e) => e.Type == MouseEventType.Wheel && e.Button == MouseButtonType.None, WheelZoom);
      }

      #endregion

      #region private methods

      void DragZoom(MouseEvent me)
      {
         // Upward movement gives a positive step: moving from Y 110 to Y 100 makes diff 10, so
         // Zoom gets 1.0.
         var diff = _lastPos - me.Y;
         Zoom(diff * 0.1, MyContext.Width / 2, MyContext.Height / 2);
         _lastPos = me.Y;
      }

      void Finish(MouseEvent me)
      {
         ReleaseMouseCapture();
         UpdateAffectedScenes();
      }

      void Start(MouseEvent me)
      {
         CaptureMouse();
         _lastPos = me.Y;
      }

      void WheelZoom(MouseEvent me)
      {
         // A wheel delta of 120 becomes a step of 2; a delta of -240 becomes -4.
         Zoom(1.0 * 2 * me.Delta / 120, me.X, me.Y);
      }
      #endregion

   }

}
