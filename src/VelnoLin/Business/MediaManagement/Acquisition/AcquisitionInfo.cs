using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>
    /// Represents the media object acquisition info.
    /// </summary>
    public class AcquisitionInfo : IAcquisitionInfo
    {
        /// <summary>
        /// Optional parts (filter, volume, exposure) may be null; consumers must check before use.
        /// </summary>
        private readonly GeneralAcquisitionInfo _general;
        private readonly List<OrientationMarker> _orientationMarkers;
        private readonly AutoCorrModel _autoCorr; 
        private readonly IFilterHandle _dataFilterParameters; 
        private readonly VolumeSpecificAcquisitionInfo _volumeSpecific;
        private readonly ExposureMeterInfo _exposureMeterInfo;
        /// <summary>
        /// Not readonly because Patch can replace the frame configuration.
        /// </summary>
        private MediaFrameConfiguration _mediaFrameConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionInfo"/> class.
        /// </summary>
        public AcquisitionInfo()
        {
            // The default constructor creates empty general, frame and marker data but leaves
            // filter, volume and exposure info null.
            _general = new GeneralAcquisitionInfo();
            _mediaFrameConfiguration = new MediaFrameConfiguration();
            _orientationMarkers = new List<OrientationMarker>();
            _autoCorr = new AutoCorrModel();
            _dataFilterParameters = null;
            _volumeSpecific = null;
            _exposureMeterInfo = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionInfo"/> class.
        /// </summary>
        /// <param name="general">The gen.</param>
        /// <param name="mediaFrameConfiguration">The media frame config.</param>
        /// <param name="orientationMarkers">Recorded orientation markers.</param>
        /// <param name="autoCorr">The auto corr Parameter</param>
        /// <param name="volumeSpecific">Volume specific acquisition information.</param>
        /// <param name="exposureMeterInfo">Exposure meter data.</param>
        /// <param name="dataFilterParameters">Parameters used to filter ray data.</param>
        public AcquisitionInfo(GeneralAcquisitionInfo general, MediaFrameConfiguration mediaFrameConfiguration,
            IReadOnlyCollection<OrientationMarker> orientationMarkers, AutoCorrModel autoCorr,
            IFilterHandle dataFilterParameters,
            VolumeSpecificAcquisitionInfo volumeSpecific, ExposureMeterInfo exposureMeterInfo)
        {
           
            _general = general;
            _mediaFrameConfiguration = mediaFrameConfiguration;
            // Copies the markers into a private list, so later changes to the caller's collection
            // are not seen; a null collection throws here.
            _orientationMarkers = orientationMarkers.ToList();
            _autoCorr = autoCorr;
            _dataFilterParameters = dataFilterParameters;
            _volumeSpecific = volumeSpecific;
            _exposureMeterInfo = exposureMeterInfo;
        }

        /// <inheritdoc/>
        /// <summary>
        /// The form in which the raw converters of the media storage hand over the parts: as the interfaces that they
        /// build them as (their implementations are the classes of this namespace), the exposure meter info optional.
        /// </summary>
        public AcquisitionInfo(GeneralAcquisitionInfo general, IMediaFrameConfiguration mediaFrameConfiguration,
            IEnumerable<IOrientationMarker> orientationMarkers, AutoCorrModel autoCorr,
            IFilterHandle dataFilterParameters,
            VolumeSpecificAcquisitionInfo volumeSpecific, IExposureMeterInfo exposureMeterInfo = null)
            : this(general, (MediaFrameConfiguration)mediaFrameConfiguration, orientationMarkers.Cast<OrientationMarker>().ToList(),
                autoCorr, dataFilterParameters, volumeSpecific, (ExposureMeterInfo)exposureMeterInfo)
        {
        }

        public IGeneralAcquisitionInfo General => _general;

        /// <inheritdoc/>
        public IMediaFrameConfiguration MediaFrameConfiguration => _mediaFrameConfiguration;

        /// <inheritdoc/>
        public IList<IOrientationMarker> OrientationMarkers => 
            _orientationMarkers.OfType<IOrientationMarker>().ToList();

        /// <inheritdoc/>
        public AutoCorrModel AutoCorr => _autoCorr;

        /// <inheritdoc/>
        public IFilterHandle DataFilterParameters => _dataFilterParameters;

        /// <inheritdoc/>
        public IVolumeSpecificAcquisitionInfo VolumeSpecific => _volumeSpecific;

        /// <inheritdoc/>
        public IExposureMeterInfo ExposureMeterInfo => _exposureMeterInfo;

        /// <summary>
        /// Patches the acquisition info.
        /// </summary>
        /// <param name="mediaFrameConfigurationOverride"> The photo configuration override.</param>
        /// <param name="removeMarkers">Remove markers?</param>
        public void Patch(bool removeMarkers, MediaFrameConfiguration mediaFrameConfigurationOverride)
        {
            // Markers are not removed from the list; they are flagged as burned into the image and
            // kept.
            if (removeMarkers)
            {
                foreach (var orientationMarker in _orientationMarkers)
                {
                    orientationMarker.IsBurnedIn = true;
                }
            }

            // A null override keeps the current configuration, so callers can patch markers alone.
            if (mediaFrameConfigurationOverride != null)
            {
                _mediaFrameConfiguration = mediaFrameConfigurationOverride;
            }
        }
    }
}
