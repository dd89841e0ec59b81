using System;
using System.Windows.Media.Imaging;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.FindingManagement
{
    /// <summary>
    /// A finding (diagnosis) on a medium: its record, transient until the finding manager has saved it, and the
    /// values a user edits, written into the record when it is saved.
    /// </summary>
    public class FindingModel : NotifyPropertyChangedBase, IFindingModel
    {
        private IUserModel _responsibleDoctor;
        private IMediaBaseModel _associatedMediaBaseModel;
        private string _title;
        private string _description;
        private DateTime _creationTimeStamp;
        private ClassicRegionCollection _classicRegions = new ClassicRegionCollection();
        private BitmapSource _image;
        private ViewFocusState _viewFocus;

        public FindingModel()
        {
            Dto = new FindingDto { Guid = Guid.NewGuid() };
            _creationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// The record of the finding; its key is 0 until it is stored.
        /// </summary>
        internal FindingDto Dto { get; private set; }

        public Guid Guid => Dto.Guid;

        public bool IsTransient => Dto.Key == 0;

        public IUserModel ResponsibleDoctor
        {
            get => _responsibleDoctor;
            set => CompareSetRaiseProperty(ref _responsibleDoctor, value);
        }

        public IMediaBaseModel AssociatedMediaBaseModel
        {
            get => _associatedMediaBaseModel;
            set => CompareSetRaiseProperty(ref _associatedMediaBaseModel, value);
        }

        public string Title
        {
            get => _title;
            set => CompareSetRaiseProperty(ref _title, value);
        }

        public string Description
        {
            get => _description;
            set => CompareSetRaiseProperty(ref _description, value);
        }

        public DateTime CreationTimeStamp
        {
            get => _creationTimeStamp;
            set => CompareSetRaiseProperty(ref _creationTimeStamp, value);
        }

        public ClassicRegionCollection ClassicRegions
        {
            get => _classicRegions;
            set => CompareSetRaiseProperty(ref _classicRegions, value ?? new ClassicRegionCollection());
        }

        public BitmapSource Image
        {
            get => _image;
            set => CompareSetRaiseProperty(ref _image, value);
        }

        public ViewFocusState ViewFocus
        {
            get => _viewFocus;
            set => CompareSetRaiseProperty(ref _viewFocus, value);
        }

        public bool ContainsSameDataAs(FindingDto compareDto) => WriteTo(new FindingDto { PatientId = Dto.PatientId }).ContainsSameDataAs(compareDto);

        /// <summary>
        /// The finding concerns the one given region (a tooth in FDI notation) only.
        /// </summary>
        public void SetAnatomicRegion(string region) => ClassicRegions = ClassicRegionCollection.SafeDeserialize(region);

        /// <summary>
        /// Takes the stored record with the medium and the doctor that its keys name.
        /// </summary>
        internal void ReadFrom(FindingDto dto, IMediaBaseModel associatedMediaBaseModel, IUserModel responsibleDoctor)
        {
            Dto = dto;
            _associatedMediaBaseModel = associatedMediaBaseModel;
            _responsibleDoctor = responsibleDoctor;
            _title = dto.Title;
            _description = dto.Description;
            _creationTimeStamp = dto.CreationTimeStamp;
            _classicRegions = ClassicRegionCollection.SafeDeserialize(dto.AnatomicRegions);
        }

        /// <summary>
        /// Writes the edited values into the record (the patient is the associated medium's).
        /// </summary>
        internal FindingDto WriteTo(FindingDto dto)
        {
            dto.ResponsibleDoctorId = ResponsibleDoctor?.Key ?? 0;
            dto.AssociatedMediaId = AssociatedMediaBaseModel?.Id;
            dto.Title = Title;
            dto.Description = Description;
            dto.CreationTimeStamp = CreationTimeStamp;
            dto.AnatomicRegions = ClassicRegions.Serialize();
            return dto;
        }
    }
}
