using System;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Contains basic media-properties that are shared amongst all media
    /// </summary>
    [DataContract]
    [Serializable]
    public class MediaBaseDto : Base.DtoStandardBase
    {
        /// <summary>
        /// Creates an empty media
        /// </summary>
        public MediaBaseDto()
        {
        }

        /// <summary>
        /// Constructor inits <see cref="DateTime"/>-variables and assigns a descriptor
        /// </summary>
        /// <param name="mediaDescriptor"></param>
        public MediaBaseDto(MediaBaseDescriptorDto mediaDescriptor)
        {
            // The patient key is set to 0, not null. A null check alone therefore does not show
            // whether a media built here has a patient linked.
            PatientKey = 0;
            // DateTime.Now is read only once and copied to the other timestamps, so creation,
            // insertion and latest use share exactly the same local time. Reading Now separately
            // for each could leave them a few ticks apart.
            CreationTimeStamp = DateTime.Now;
            // For media created in the application, import time equals creation time. Imported
            // data may later carry an earlier CreationTimeStamp that differs from this value.
            InsertionTimeStamp = CreationTimeStamp;
            // A new media counts as used at the moment it is created, so the age check starts from
            // creation rather than from a missing value.
            LatestUseDateTime = CreationTimeStamp;
            // A fresh Guid is generated only here. The parameterless constructor leaves Guid empty
            // and the timestamps at DateTime.MinValue, so deserialized or empty instances get none
            // of these defaults.
            Guid = Guid.NewGuid();
            // Null marks the media as not being a composite child.
            Parent = default;
            // Null means there is no tree position yet. A position is only needed when ordering
            // unsaved items, for example while saving a composite.
            OrderId = default;
            // The descriptor is stored as given, and a null argument is not rejected here.
            Descriptor = mediaDescriptor;
            // Null means it cannot be determined whether the media was created on site.
            WasCreatedOnSite = default;
            // New media start as Incomplete and are not yet ready to be used.
            State = Media.MediaState.Incomplete;
            // Must stay after the Guid assignment, or RootNode would copy Guid.Empty. A new media
            // starts as its own root, matching the rule that RootNode equals Guid for a media that
            // is not a composite itself.
            RootNode = Guid;
        }

        /// <summary>
        /// [UEQSED-443] Multi-Select anatomic regions
        /// </summary>
        [DataMember]
        public virtual string AnatomicRegions { get; set; }

        /// <summary>
        /// [UEQSED-454] Additional parameter to ensure certain media like images can not be chosen in metadata editor
        /// </summary>
        [DataMember]
        public virtual bool IsChoosable { get; set; }

        /// <summary>
        /// Time in <see cref="DateTime"/> when this media was first time created
        /// </summary>
        [DataMember]
        public virtual DateTime CreationTimeStamp { get; set; }

        /// <summary>
        /// Time in <see cref="DateTime"/> when this media was imported to the application
        /// - Basically an initial CreationTimeStamp for Data that already existed before the data containing this property was imported.
        /// Note: might DIFFER HEAVILY from CreationTimeStamp!
        /// </summary>
        [DataMember]
        public virtual DateTime InsertionTimeStamp { get; set; }

        /// <summary>
        /// Path of central media file save location
        /// </summary>
        [DataMember]
        public virtual string FilePath { get; set; }

        /// <summary>
        /// File-extension (media)
        /// </summary>
        [DataMember]
        public virtual string FileType { get; set; }

        /// <summary>
        /// Hash of the file when the data was imported
        /// </summary>
        [DataMember]
        public virtual string ImportHash { get; set; }

        /// <summary>
        /// linked MediaGUID for MediaComposites
        /// </summary>
        [DataMember]
        public virtual string CompositeRoot { get; set; }

        /// <summary>
        /// Last global MacroID assigned to a sub-element
        /// </summary>
        [DataMember]
        public virtual int LastMacroId { get; set; }

        /// <summary>
        /// Latest time of usage of this media - relevant for age check warnings of recorders when storing long name of media. Will be marked whenever the media is selected in the application.
        /// </summary>
        [DataMember]
        public virtual DateTime? LatestUseDateTime { get; set; }

        /// <summary>
        /// User-chosen name to identifiy the media
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// Descriptor of what has been imported, generated, etc.
        /// </summary>
        [DataMember]
        public virtual MediaBaseDescriptorDto Descriptor { get; set; }

        /// <summary>
        /// Path of the local file for this media if it. Note that the path is specific to the current machine and will be partially replaced on every startup.
        /// </summary>
        [DataMember]
        public virtual string PreviewFilePath { get; set; }

        /// <summary>
        /// linked patient key to this media
        /// </summary>
        [DataMember]
        public virtual int? PatientKey { get; set; }

        /// <summary>
        /// GUID of the immediate root note of the composite media (the root note). Same as Guid if this media is not a composite itself.
        /// Required for attaching macros to composite
        /// </summary>
        [DataMember]
        public Guid RootNode { get; set; }

        /// <summary>
        /// Guid of parent media of current media - null if current media is not a composite-child.
        /// </summary>
        [DataMember]
        public virtual Guid? Parent { get; set; }

        /// <summary>
        /// Index of media in the media tree. Used to keep the tree order when adding without saving, e.g. when saving a composite.
        /// </summary>
        [DataMember]
        public virtual int? OrderId { get; set; }

        /// <summary>
        /// Determines if the media was created empty to be later filled with contents
        /// This property is irrelevant for medias that are not a <see cref="Media.Video"/>
        /// </summary>
        [DataMember]
        public virtual bool IsInitial { get; set; }

        /// <summary>
        /// Determines the latest <see cref="DateTime"/> that the media was updated
        /// This property is irrelevant for medias that are not a <see cref="Media.Video"/>
        /// </summary>
        [DataMember]
        public virtual DateTime? OutsourcedDate { get; set; }

        /// <summary>
        /// Determines the earliest <see cref="DateTime"/> when the media was updated to be fully transcribed
        /// This property is irrelevant for medias that are not a <see cref="Media.Video"/>
        /// </summary>
        [DataMember]
        public virtual DateTime? InsourcedDate { get; set; }

        /// <summary>
        /// [UEQSED-469] Additional Properties of media to store outsourcing type, volume, file naming convention, media production location, media production company
        /// </summary>
        [DataMember]
        public virtual string OutsourcingType { get; set; }

        /// <summary>
        /// [UEQSED-469] Additional Properties of media to store outsourcing type, volume, file naming convention, media production location, media production company
        /// </summary>
        [DataMember]
        public virtual string OutsourcingVolume { get; set; }

        /// <summary>
        /// [UEQSED-469] Additional Properties of media to store outsourcing type, volume, file naming convention, media production location, media production company
        /// </summary>
        [DataMember]
        public virtual string OutsourcedFile { get; set; }

        /// <summary>
        /// [UEQSED-469] Additional Properties of media to store outsourcing type, volume, file naming convention, media production location, media production company
        /// </summary>
        [DataMember]
        public virtual string OutsourcedLocation { get; set; }

        /// <summary>
        /// [UEQSED-469] Additional Properties of media to store outsourcing type, volume, file naming convention, media production location, media production company
        /// </summary>
        [DataMember]
        public virtual string Vendor { get; set; }

        /// <summary>
        /// [UEQSED-469] Additional Properties of media to store outsourcing type, volume, file naming convention, media production location, media production company
        /// </summary>
        [DataMember]
        public virtual bool IsHidden { get; set; }

        /// <summary>
        /// Used to determine if media was created on site in this environment (e.g. report has media) - null if it is not determinable
        /// </summary>
        [DataMember]
        public virtual bool? WasCreatedOnSite { get; set; }

        /// <summary>
        /// Last modification date as given from the storage device used to store the Media
        /// </summary>
        [DataMember]
        public virtual DateTime? MediaModified { get; set; }

        /// <summary>
        /// Shared state-machine to define if media is ready to be used
        /// </summary>
        [DataMember]
        public virtual Media.MediaState State { get; set; }

        /// <summary>
        /// [UEQSED-307, UEQSED-306] Only if specific reimport feature are active: Marks media for reimport.
        /// </summary>
        [DataMember]
        public virtual bool? IsReimport { get; set; }
    }
}
