/*
 * 3D collection of image presenters; Clear empties it by removing index zero once per child.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class CoverflowMirrorControl : UiElement3DCollection<ImagePresenterControlBase>
    {
        public void Clear()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
                Children.RemoveAt(0);
        }
    }
}
