using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>
    /// The device specific infos
    /// </summary>
    public class AdditionalDeviceInfo : IAdditionalDeviceInfo
    {
        /// <summary>
        /// Plain tag and value pair with no validation; either may be null.
        /// </summary>
        private string _tag;
        private string _value;

        /// <summary>
        /// Gets or sets info device tag
        /// </summary>
        public string Tag
        {
            get => _tag;

            set => _tag = value;
        }

        /// <summary>
        /// Gets or sets info device value
        /// </summary>
        public string Value
        {
            get => _value;

            set => _value = value;
        }
    }
}
