/*
 * Holds the state of a step where the user browses a patient's images and picks one, together with
 * patient card details for display. Initialize must run before the commands or
 * IsMoveSeriesPossible are used, since it supplies the image list, which is null until then. The
 * previous and next commands find CurrentImage in the list by reference and step one place back or
 * forward. Turning IsSingleImageSelected on returns CurrentImage to the image given to Initialize.
 */
using System;
using System.Windows.Media;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.PatientManagement.Contracts;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Evvovik.Sidexis.Presentation.Common.Extensions;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Presentation.PatientManagement
{
    public class MoveMediaMediaSelectionStepViewModel : NotifyPropertyChangedBase
    {
        private bool _isSingleImageSelected;
        private List<BitmapSource> _imageList;
        private BitmapSource _currentImage;
        /// <summary>
        /// The image passed to Initialize, kept apart from _currentImage so it can be restored
        /// after the user has browsed away from it.
        /// </summary>
        private BitmapSource _selectedImage;
        private readonly IFenterixCommand _previousImageCommand;
        private readonly IFenterixCommand _nextImageCommand;
        private string _patientFirstName;
        private string _patientLastName;
        private string _patientDisplayId;
        private string _patientBirthdate;
        private ImageSource _patientImage;

        public MoveMediaMediaSelectionStepViewModel()
        {
            _previousImageCommand = new FenterixCommand(HandlePreviousImageCommand, CanHandlePreviousImageCommand);
            _nextImageCommand = new FenterixCommand(HandleNextImageCommand, CanHandleNextImageCommand);
        }

        public IFenterixCommand PreviousImageCommand
        {
            get { return _previousImageCommand; }
        }

        public IFenterixCommand NextImageCommand
        {
            get { return _nextImageCommand; }
        }

        /// <summary>
        /// True only for two or more images; a single image gives false.
        /// </summary>
        public bool IsMoveSeriesPossible
        {
            get { return _imageList.Count > 1; }
        }

        public BitmapSource CurrentImage
        {
            get { return _currentImage; }
            set { CompareSetRaiseProperty(ref _currentImage, value, () => CurrentImage); }
        }

        public bool IsSingleImageSelected
        {
            get { return _isSingleImageSelected; }
            set
            {
                if (_isSingleImageSelected == value)
                {
                    return;
                }

                _isSingleImageSelected = value;
                RaisePropertyChanged("IsSingleImageSelected");
                // Only the switch to true moves CurrentImage; switching to false leaves the
                // browsed image where it is.
                if (_isSingleImageSelected) CurrentImage = _selectedImage;
            }
        }

        public void Initialize(IPatientCardViewModel patientCardData, List<BitmapSource> imageList, BitmapSource currentImage)
        {
            PatientFirstName = patientCardData.FirstName;
            PatientLastName = patientCardData.LastName;
            PatientBirthdate = patientCardData.Birthday;
            // The external card id is used when it has non-whitespace content; for "  " or null
            // the internal id is shown instead.
            PatientDisplayId = patientCardData.ExternalCardId.IsNotNullOrWhiteSpace() ? patientCardData.ExternalCardId : patientCardData.InternalCardId;
            PatientImage = patientCardData.PatientImage;

            _imageList = imageList;
            _selectedImage = currentImage;
            // Going through the property raises a change notification, so the view shows the
            // starting image.
            CurrentImage = _selectedImage;
        }

        public string PatientFirstName
        {
            get
            {
                return _patientFirstName;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientFirstName, value, () => PatientFirstName);
            }
        }

        public string PatientLastName
        {
            get
            {
                return _patientLastName;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientLastName, value, () => PatientLastName);
            }
        }

        public string PatientDisplayId
        {
            get
            {
                return _patientDisplayId;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientDisplayId, value, () => PatientDisplayId);
            }
        }

        public string PatientBirthdate
        {
            get
            {
                return _patientBirthdate;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientBirthdate, value, () => PatientBirthdate);
            }
        }

        public ImageSource PatientImage
        {
            get
            {
                return _patientImage;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientImage, value, () => PatientImage);
            }
        }

        private bool CanHandleNextImageCommand(object arg)
        {
            // IndexOf gives -1 when the current image is not in the list; then 0 < Count allows a
            // step to the first image of any non-empty list.
            var currentImageIndex = _imageList.IndexOf(CurrentImage);
            // Example: with 3 images and the current one at index 2, 3 > 3 is false, so the
            // command is disabled at the end of the list.
            if (_imageList.Count > currentImageIndex + 1) return true;

            return false;
        }

        private void HandleNextImageCommand(object obj)
        {
            var currentImageIndex = _imageList.IndexOf(CurrentImage);
            // Relies on the can-execute check above; from index 1 of 3 this shows index 2.
            CurrentImage = _imageList[currentImageIndex + 1];
        }

        private bool CanHandlePreviousImageCommand(object arg)
        {
            // False at index 0, and also when the current image is not in the list (-1).
            return _imageList.IndexOf(CurrentImage) > 0;
        }
        private void HandlePreviousImageCommand(object obj)
        {
            var currentImageIndex = _imageList.IndexOf(CurrentImage);
            // From index 2 this shows index 1; the check above keeps the index from going below 0.
            CurrentImage = _imageList[currentImageIndex - 1];
        }
    }
}
