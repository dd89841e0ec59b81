/*
 * Carries one quality check as a serializable data contract: its creation date, description,
 * comment, media, interval, standard, an optional hardware set and an optional place in a tree of
 * checks through Parent and Children. Every property is a plain virtual accessor over its backing
 * field, with no validation. IsAcceptance derives the kind of check from whether a hardware set is
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class QualityCheckDto : ActiveDtoStandardBase
    {
        #region Private Variables
        private DateTime _creationDate;
        private string _description;
        private HardwareSetDto _hardwareSet;
        private IList<MediaBaseDto> _media;
        private QualityCheckDto _parent;
        private IList<QualityCheckDto> _children;
        private int? _interval;
        private QualityCheckStandardDto _standard;
        private string _comment;
        #endregion Private Variables


        #region Constructor
        /// <summary>
        /// Starts Media and Children as empty lists so that a newly built instance can be added to
        /// without null checks; the setters still accept any list, including null.
        /// </summary>
        public QualityCheckDto()
        {
            _media = new List<MediaBaseDto>();
            _children = new List<QualityCheckDto>();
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
        public virtual HardwareSetDto HardwareSet
        {
            get { return _hardwareSet; }
            set { _hardwareSet = value; }
        }

        [DataMember]
        public virtual IList<MediaBaseDto> Media
        {
            get { return _media; }
            set { _media = value; }
        }

        /// <summary>
        /// Parent and Children are stored independently: setting one never updates the other, so
        /// callers must keep both sides of the tree consistent themselves.
        /// </summary>
        [DataMember]
        public virtual QualityCheckDto Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        [DataMember]
        public virtual IList<QualityCheckDto> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        [DataMember]
        public virtual int? Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        [DataMember]
        public virtual QualityCheckStandardDto Standard
        {
            get { return _standard; }
            set { _standard = value; }
        }

        [DataMember]
        public virtual string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }
        #endregion Properties

        /// <summary>
        /// Computed on each call from the current HardwareSet rather than stored, so it follows
        /// later changes to that property.
        /// </summary>
        public bool IsAcceptance()
        {
            return HardwareSet != null;
        }
    }
}
