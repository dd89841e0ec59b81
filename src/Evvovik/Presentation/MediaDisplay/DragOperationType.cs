/*
 * Names the kinds of drag operation, including two bottom-corner scales.
 */
namespace Evvovik.Presentation.MediaDisplay
{
   public enum DragOperationType
   {
      Unspecified,
      LeftBottomScale,
      RightBottomScale
   }
}
