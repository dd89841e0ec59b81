/*
 * Carries one flag saying whether the graphics card was judged sufficient, set by the constructor
 * through the property.
 */
namespace VelnoLin.Tools.Extensions.Events.VideoCard
{

    /// <remarks/>
    public class VideoCardCapabilityCheckedEventArgs
    {
        private bool _isGraphicsCardSufficient;

        /// <remarks/>
        /// <param name="isGraphicsCardSufficient"></param>
        public VideoCardCapabilityCheckedEventArgs(bool isGraphicsCardSufficient)
        {
            this.IsGraphicsCardSufficient = isGraphicsCardSufficient;
        }

        /// <remarks/>
        public bool IsGraphicsCardSufficient
        {
            get
            {
                return this._isGraphicsCardSufficient;
            }

            // Being public, this setter lets any holder of the instance overwrite the
            // constructor's value.
            set
            {
                this._isGraphicsCardSufficient = value;
            }
        }
    }
}
