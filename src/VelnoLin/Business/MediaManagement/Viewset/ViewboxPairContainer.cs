/*
 * Pairs two ViewBoxMediaContainer objects, one held as Me and one as Other, with nothing linking
 * them.
 */
namespace VelnoLin.Business.MediaManagement.Viewset
{
    internal class ViewboxPairContainer
    {
        private ViewBoxMediaContainer? meMediaContainer;
        private ViewBoxMediaContainer? otherMediaContainer;

        public ViewBoxMediaContainer? Me
        {
            get
            {
                return this.meMediaContainer;
            }

            set
            {
                // Me is assigned unconditionally, while Other's setter first returns early when
                // the value equals the current one by ==.
                this.meMediaContainer = value;
            }
        }

        public ViewBoxMediaContainer? Other
        {
            get
            {
                return this.otherMediaContainer;
            }

            set
            {
                if (this.otherMediaContainer == value)
                {
                    return;
                }

                this.otherMediaContainer = value;
            }
        }
    }
}
