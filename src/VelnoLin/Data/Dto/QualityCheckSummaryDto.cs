/*
 * Flattened, serializable view of a quality check for listings. Instead of nested objects, it
 * carries the ids and names of the related standard, hardware set and device, along with the
 * check's own date, description, media, interval and comment. Every value is a plain stored field
 * and none is derived from another, so whoever fills the summary decides how they match. It
 * derives from DtoStandardBase rather than the active base that QualityCheckDto uses.
 */
using VelnoLin.Data.Dto.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class QualityCheckSummaryDto : DtoStandardBase
    {
        #region Private Variables
        private DateTime _creationDate;
        private string _description;
        private IList<MediaBaseDto> _media;
        private int? _interval;
        /// <summary>
        /// Nullable, like AcceptanceTestGuid, so a summary can carry no standard; StandardName is
        /// set separately and is not checked against this id.
        /// </summary>
        private Guid? _standardGuid;
        private string _standardName;
        private Guid? _acceptanceTestGuid;
        private bool _isAcceptance;
        private Guid _deviceGuid;
        private Guid _hardwareSetGuid;
        private string _hardwareSetName;
        private string _deviceName;
        private string _deviceLocation;
        private string _comment;
        private int? _hardwareSetType;
        #endregion Private Variables


        #region Constructor
        /// <summary>
        /// Sets Media through its property to an empty list so that a new summary starts with a
        /// non-null collection.
        /// </summary>
        public QualityCheckSummaryDto()
        {
            Media = new List<MediaBaseDto>();
        }
        #endregion

        #region Properties
        [DataMember]
        public virtual DateTime CreationDate
        {
            get { return _creationDate; }
            set { _creationDate = value; }
        }

        [DataMember]
        public virtual string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DataMember]
        public virtual IList<MediaBaseDto> Media
        {
            get { return _media; }
            set { _media = value; }
        }

        [DataMember]
        public virtual int? Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        [DataMember]
        public Guid? StandardGuid
        {
            get { return _standardGuid; }
            set { _standardGuid = value; }
        }

        [DataMember]
        public string StandardName
        {
            get { return _standardName; }
            set { _standardName = value; }
        }

        [DataMember]
        public Guid? AcceptanceTestGuid
        {
            get { return _acceptanceTestGuid; }
            set { _acceptanceTestGuid = value; }
        }

        /// <summary>
        /// A stored flag, unlike QualityCheckDto.IsAcceptance, which is computed from HardwareSet;
        /// nothing here ties it to AcceptanceTestGuid or HardwareSetGuid.
        /// </summary>
        [DataMember]
        public bool IsAcceptance
        {
            get { return _isAcceptance; }
            set { _isAcceptance = value; }
        }

        /// <summary>
        /// DeviceGuid and HardwareSetGuid are non-nullable, so unlike the standard and
        /// acceptance-test ids they cannot express an absent value.
        /// </summary>
        [DataMember]
        public Guid DeviceGuid
        {
            get { return _deviceGuid; }
            set { _deviceGuid = value; }
        }

        [DataMember]
        public Guid HardwareSetGuid
        {
            get { return _hardwareSetGuid; }
            set { _hardwareSetGuid = value; }
        }

        [DataMember]
        public string HardwareSetName
        {
            get { return _hardwareSetName; }
            set { _hardwareSetName = value; }
        }

        [DataMember]
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        [DataMember]
        public string DeviceLocation
        {
            get { return _deviceLocation; }
            set { _deviceLocation = value; }
        }

        [DataMember]
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        [DataMember]
        public int? HardwareSetType
        {
            get { return _hardwareSetType; }
            set { _hardwareSetType = value; }
        }
        #endregion Properties
    }
}
