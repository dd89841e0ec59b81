/*
 * Reports whether a search found volume, detail volume and face scan data, each starting false,
 * plus a success flag that latches to false.
 */
namespace Evvovik.Business.MediaRelocation.Server
{
    public class FindHiddenDataResponseData
    {
        private bool _boolResult = true;

        public FindHiddenDataResponseData()
        {
            VolumeFound = false;
            DetailVolumeFound = false;
            FacescanFound = false;
        }

        public bool VolumeFound { get; set; }

        public bool DetailVolumeFound { get; set; }

        public bool FacescanFound { get; set; }

        public bool BoolResult
        {
            get { return _boolResult; }

            set
            {
                // Only a change from true to false is stored, so assigning false and then true
                // still reads false.
                if (_boolResult && !value)
                {
                    _boolResult = false;
                }
            }
        }

    }
}
