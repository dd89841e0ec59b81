/*
 * Describes one media file for import: its path, descriptor logical name, patient and preview
 * data, size, hash and child entries, plus delegates that create the media model, load a
 * third-party volume or handle a CAD/CAM case. Valid entries come from the constructor with an
 * import delegate; Fail builds an invalid entry carrying only an error message and path. Dispose
 * drops the delegate references but does not touch the preview stream or the children.
 */
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using System;
using System.Collections.Generic;
using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    public class MediaInfo : IDisposable
    {
        /// <summary>
        /// Creates the imported media through the given factory, with a factory for progress
        /// sequences and the parent media model.
        /// </summary>
        public delegate MediaLoadResult CreateImportedMediaModel(IMediaFactory mediaFactory, Func<IProgressSequence> progressSequenceFactory, INewMediaBaseModel parent);

        public delegate IVolumeModel LoadThirdPartyVolumeDelegate(IMediaFactory mediaFactory, Func<IProgressSequence> progressSequenceFactory);

        public delegate void UpdateCadCamCaseDelegate(ICadCamEditorResult cadCamEditorSettings);

        public delegate ICadCamCaseModel LoadCadCamCaseModelDelegate(IMediaFactory mediaFactory);

        public MediaInfo(CreateImportedMediaModel importFactory, string filepath, string descriptorLogicalName, DateTime? creationDate, long calculatedMemorySize, string importHash, PreviewImageImportInfo previewImageInfo, PatientImportInfo? patientInfo,bool isContainer=false)
        {
            ImportFactory = importFactory;
            // Every constructed entry starts valid; only Fail, through its object initializer,
            // clears this and sets ErrorMessage.
            IsValidMedia = true;
            Filepath = filepath;
            DescriptorLogicalName = descriptorLogicalName;
            PatientInfo = patientInfo;
            IsContainer = isContainer;
            ImportHash = importHash;
            MediaPreviewImage = previewImageInfo;
            CreationDate = creationDate;
            CalculatedMemorySize = calculatedMemorySize;
            // Both lists start empty rather than null, so callers can add children and read
            // ContainedGuids without a null check; ContainedGuids is settable and may be replaced
            // later.
            Children = new List<MediaInfo>();
            ContainedGuids = new List<Guid>();
        }

        public CreateImportedMediaModel ImportFactory { get; private set; }
        public LoadThirdPartyVolumeDelegate LoadThirdPartyVolume { get; set; }
        public UpdateCadCamCaseDelegate UpdateCadCamCase { get; set; }
        public LoadCadCamCaseModelDelegate LoadCadCamCase { get; set; }

        public bool IsValidMedia { get; private set; }
        public string ErrorMessage { get; private set; }



        public PatientImportInfo? PatientInfo { get; set; }
        public bool IsContainer { get; private set; }
        public string ImportHash { get; private set; }
        public PreviewImageImportInfo MediaPreviewImage { get; private set; }

        public DateTime? CreationDate { get; set; }

        public long CalculatedMemorySize { get; private set; }

        public string DescriptorLogicalName { get; private set; }

        public MediaDescriptorImportInfo? MediaDescriptorImportInfo { get; set; }

        /// <summary>
        /// If available the Guid of the fully loaded media object can be found in the property TopLevelGuid.
        /// </summary>
        public Guid? TopLevelGuid { get; set; }

        /// <summary>
        /// List of all contained media objects with their guid.
        /// Only loaded if the entity/model is implementing IMediaContainer<>.
        /// </summary>
        public IReadOnlyCollection<Guid> ContainedGuids { get; set; }

        /// <summary>
        /// The probably found identifier.
        /// Currently only call sets for ORT file.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Path to the local media file.
        /// </summary>
        public string Filepath { get; private set; }

        /// <summary>
        /// Children of this media.
        /// </summary>
        public IList<MediaInfo> Children { get; private set; }

        public override string ToString()
        {
            // Tab-separated logical name, identifier in parentheses and path; a null part prints
            // as empty, e.g. "Volume \t\t(ID1)\t\t C:\a.dcm".
            return string.Format("{0} \t\t({1})\t\t {2}", DescriptorLogicalName, Identifier, Filepath);
        }

        /// <summary>
        /// Nulling the delegates releases whatever their closures hold; afterwards ImportFactory
        /// and the others are null, so invoking them throws.
        /// </summary>
        public void Dispose()
        {
            ImportFactory = null;
            LoadThirdPartyVolume = null;
            LoadCadCamCase = null;
            UpdateCadCamCase = null;
        }

        public static MediaInfo Fail(string errorMessage, string filepath)
        {
            // ReSharper disable once UnusedParameter.Local
            CreateImportedMediaModel p = (manager, progressSequqnce, parent) => null;

            // The object initializer can use the private setters because it runs inside the class;
            // the memory size is 0, the hash empty and all optional data null.
            return new MediaInfo(p, filepath, null, null, 0, string.Empty, null, null)
            {
                IsValidMedia = false,
                ErrorMessage = errorMessage
            };
        }
    }

    /// <summary>
    /// Pairs a preview image stream with its suffix; the stream reference is held as given and not
    /// disposed by this class.
    /// </summary>
    public class PreviewImageImportInfo
    {
        public PreviewImageImportInfo(string suffix, Stream mediaPreviewImage)
        {
            Suffix = suffix;
            MediaPreviewImage = mediaPreviewImage;
        }

        public string Suffix { get; private set; }

        public Stream MediaPreviewImage { get; private set; }
    }
}
