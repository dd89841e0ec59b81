/*
 * Holds the state behind the patient editor and decides whether a new patient may be saved. Name,
 * card ID and birth-date setters mark the form changed unless ClearPatientData is running, and
 * they raise change notifications for one another so WPF re-queries IDataErrorInfo for all four
 * fields, since the duplicate check spans them. The indexer runs ValidateForDuplicate and the
 * field rules, which query IPatientManager and write GlobalErrorString. CanSave combines the same
 * rules with that string. Save and cancel are handed to the PatientSelectionViewModel, with a
 * chosen photo encoded as PNG.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Infrastructure.Core.Assertions;
using Microsoft.Win32;
using Evvovik.ImportModule.PatientAssignment;
using PatientResources = Evvovik.ImportModule.Resources.Properties.Resources;
using CommonResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;

namespace Evvovik.ImportModule
{
    public class PatientEditorViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Earliest accepted birth date. BirthDateText turns earlier parsed dates into a sentinel,
        /// and ValidateBirthDate rejects anything before this value.
        /// </summary>
        private static readonly DateTime _minDateTime = new DateTime(1880, 1, 1);
        private readonly IFenterixUICommand _cancelCommand;
        private readonly IList<IUserModel> _doctorModelList;
        private readonly IPatientManager _patientManager;
        private readonly IFenterixUICommand _saveCommand;
        private IFenterixUICommand _addImageCommand;
        private IUserModel _attendingDoctorModel;
        private DateTime? _birthDate;
        private string _birthDateText;
        private string _birthplace;
        private IFenterixUICommand _deleteImageCommand;
        private ImageSource _dummyPatientImage;
        private string _externalPatientId;
        private string _firstName;
        private string _globalErrorString;
        private string _globalInfoString;
        private string _insuranceNumber;
        private string _internalCardId;
        private string _lastName;
        private ILogger _logger;
        private ImageSource _patientImage;
        private PatientSelectionViewModel _patientSelectionViewModel;
        private bool _saveEnabled;
        private Sex _sex;

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientEditorViewModel" /> class.
        /// </summary>
        public PatientEditorViewModel(
            PatientSelectionViewModel patientSelectionViewModel,
            IPatientManager patientManager,
            IUserManager fenterixUserManager,
            ILoggerService loggerService)
        {
            Assertion.NotNull(patientManager, () => patientManager);
            Assertion.NotNull(fenterixUserManager, () => fenterixUserManager);
            Assertion.NotNull(loggerService, () => loggerService);

            _patientSelectionViewModel = patientSelectionViewModel;
            _patientManager = patientManager;
            if (_logger == null)
            {
                _logger = loggerService.GetLogger(GetType());
            }

            // CanSave runs the validators, so each re-evaluation of the save command can query the
            // patient store and rewrite GlobalErrorString.
            _saveCommand = new FenterixUICommand(OnSave, CanSave);
            _cancelCommand = new FenterixUICommand(OnCancel, obj => true);

            // The doctor list is fetched once, here; later changes to the active doctors are not
            // picked up by this instance.
            _doctorModelList = fenterixUserManager.GetActiveUserModelsByRoleName(RoleNames.Doctor);
            _birthDate = null;
        }

        #endregion

        #region Properties

        public IFenterixUICommand AddImageCommand
        {
            // Created lazily on first access and always executable.
            get { return _addImageCommand ?? (_addImageCommand = new FenterixUICommand(o => { AddImage(); }, o => true)); }
        }

        public IUserModel AttendingDoctorModel
        {
            get { return _attendingDoctorModel; }
            set { CompareSetRaiseProperty(ref _attendingDoctorModel, value, () => AttendingDoctorModel); }
        }

        public DateTime? BirthDate
        {
            get { return _birthDate; }
            // Only a real change marks the form dirty, and only outside ClearPatientData. Dirty
            // state is what makes the indexer start reporting errors.
            set
            {
                if (_birthDate == value)
                {
                    return;
                }

                if (IsInitializing == false)
                {
                    HasChanged = true;
                }

                _birthDate = value;
                RaisePropertyChanged(() => BirthDate);
            }
        }

        /// <summary>
        /// Parses free text into BirthDate. Empty text clears the date. Unparsable text, or a date
        /// before 1880-01-01, stores DateTime.MaxValue minus 100 days. That sentinel is later than
        /// DateTime.Now, so ValidateBirthDate reports InvalidDate; e.g. "12.03.1850" becomes the
        /// sentinel, not 1850.
        /// </summary>
        public string BirthDateText
        {
            get { return _birthDateText; }
            set
            {
                _birthDateText = value;
                if (string.IsNullOrEmpty(value))
                {
                    BirthDate = null;
                }
                else
                {
                    DateTime date;

                    if (DateTime.TryParse(_birthDateText, out date))
                    {
                        if (date < _minDateTime)
                        {
                            BirthDate = DateTime.MaxValue.Subtract(new TimeSpan(100, 0, 0, 0));
                            // invalid date
                        }
                        else
                        {
                            BirthDate = date;
                        }
                    }
                    else
                    {
                        BirthDate = DateTime.MaxValue.Subtract(new TimeSpan(100, 0, 0, 0));
                    }
                }

                // BirthDateText is raised on every assignment, even an unchanged one. The name and
                // card ID notifications make WPF re-run their validation, because duplicate
                // detection depends on the birth date too.
                RaisePropertyChanged(() => BirthDateText);
                RaisePropertyChanged(() => FirstName);
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => InternalCardId);
            }
        }

        public string Birthplace
        {
            get { return _birthplace; }
            set
            {
                string newValue = value;
                if (_birthplace == newValue)
                {
                    return;
                }

                _birthplace = newValue;
                RaisePropertyChanged(() => Birthplace);
            }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public IFenterixUICommand DeleteImageCommand
        {
            get
            {
                // Created lazily; enabled only while a patient image is set.
                return _deleteImageCommand ?? (_deleteImageCommand = new FenterixUICommand(o => { DeleteImage(); },
                           o => PatientImage != null));
            }
        }

        public IList<IUserModel> DoctorModelList
        {
            get { return _doctorModelList; }
        }

        /// <summary>
        /// Rebuilt from the current Sex on every read. If building fails, the error is logged and
        /// the image from the last successful read is returned, or null if none has succeeded yet.
        /// </summary>
        public ImageSource DummyImage
        {
            get
            {
                try
                {
                    _dummyPatientImage = new PatientDummy(Sex).Image;
                }
                catch (System.Exception e)
                {
                    _logger.Error("Couldn't load dummy patient image.", e);
                }

                return _dummyPatientImage;
            }
        }

        /// <summary>
        /// IDataErrorInfo object-level error; always empty, because errors are reported per
        /// property by the indexer and in GlobalErrorString.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        public string ExternalPatientId
        {
            get { return _externalPatientId; }
            set
            {
                // Stored trimmed, with null turned into an empty string, so " X1 " and "X1" count
                // as the same value.
                string newValue = (value != null ? value.Trim() : string.Empty);
                if (_externalPatientId == newValue)
                {
                    return;
                }

                _externalPatientId = newValue;
                RaisePropertyChanged(() => ExternalPatientId);
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            // Marks the form dirty and notifies the other three validated fields, so a name change
            // also refreshes their duplicate-check errors.
            set
            {
                if (_firstName == value)
                {
                    return;
                }

                if (IsInitializing == false)
                {
                    HasChanged = true;
                }

                _firstName = value;

                RaisePropertyChanged(() => FirstName);
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => InternalCardId);
                RaisePropertyChanged(() => BirthDateText);
            }
        }

        public string GlobalErrorString
        {
            get { return _globalErrorString; }
            set
            {
                _globalErrorString = value;
                RaisePropertyChanged(() => GlobalErrorString);
            }
        }

        public string GlobalInfoString
        {
            get { return _globalInfoString; }
            set
            {
                _globalInfoString = value;
                RaisePropertyChanged(() => GlobalInfoString);
            }
        }

        public string InsuranceNumber
        {
            get { return _insuranceNumber; }
            set
            {
                string newValue = value;
                if (_insuranceNumber == newValue)
                {
                    return;
                }

                _insuranceNumber = newValue;
                RaisePropertyChanged(() => InsuranceNumber);
            }
        }

        /// <summary>
        /// Same dirty-marking and cross-notification as FirstName; the card ID is also checked for
        /// uniqueness against the patient store.
        /// </summary>
        public string InternalCardId
        {
            get { return _internalCardId; }
            set
            {
                if (_internalCardId == value)
                {
                    return;
                }

                if (IsInitializing == false)
                {
                    HasChanged = true;
                }

                _internalCardId = value;
                RaisePropertyChanged(() => InternalCardId);
                RaisePropertyChanged(() => FirstName);
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => BirthDateText);
            }
        }

        public bool IsEditingBirthDate
        {
            get;
            set;
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (_lastName == value)
                {
                    return;
                }

                if (IsInitializing == false)
                {
                    HasChanged = true;
                }

                _lastName = value;
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => FirstName);
                RaisePropertyChanged(() => InternalCardId);
                RaisePropertyChanged(() => BirthDateText);
            }
        }

        public ImageSource PatientImage
        {
            get { return _patientImage; }
            set { CompareSetRaiseProperty(ref _patientImage, value, () => PatientImage); }
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        /// <summary>
        /// A plain stored flag with no change notification; setting it does not affect CanSave.
        /// </summary>
        public bool SaveEnabled
        {
            get { return _saveEnabled; }
            set { _saveEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the sex.
        /// </summary>
        /// <value>The sex.</value>
        public Sex Sex
        {
            // On a change, PatientImage and DummyImage are raised too, so the view re-reads the
            // placeholder for the new sex.
            set
            {
                if (_sex != value)
                {
                    _sex = value;
                    RaisePropertyChanged(() => Sex);
                    RaisePropertyChanged(() => PatientImage);
                    RaisePropertyChanged(() => DummyImage);
                }
            }
            get
            {
                return _sex;
            }
        }

        /// <summary>
        /// Becomes true on the first user edit of a validated field and is reset only by
        /// ClearPatientData. While false, the indexer reports no errors, so an untouched form shows
        /// none.
        /// </summary>
        private bool HasChanged { get; set; }

        /// <summary>
        /// True only during ClearPatientData, so its resets do not mark the form as changed.
        /// </summary>
        private bool IsInitializing { get; set; }

        #endregion

        #region Interfaces

        #region IDataErrorInfo

        /// <summary>
        /// WPF asks this per bound property. Each validated column first re-runs the duplicate
        /// check, which sets or clears GlobalErrorString, and then returns its own field error.
        /// Other column names always get an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "FirstName")
                {
                    if (HasChanged == false)
                    {
                        return string.Empty;
                    }

                    ValidateForDuplicate();
                    return ValidateFirstName();
                }

                if (columnName == "LastName")
                {
                    if (HasChanged == false)
                    {
                        return string.Empty;
                    }

                    ValidateForDuplicate();
                    return ValidateLastName();
                }

                if (columnName == "InternalCardId")
                {
                    if (HasChanged == false)
                    {
                        return string.Empty;
                    }

                    ValidateForDuplicate();
                    // The card ID and the birth date form a group: if both are empty, both fields
                    // report EmptyField before their own rules are checked.
                    string errorString = ValidateGroup();
                    return !string.IsNullOrEmpty(errorString) ? errorString : ValidateInternalCardId();
                }

                if (columnName == "BirthDateText")
                {
                    if (HasChanged == false)
                    {
                        return string.Empty;
                    }

                    ValidateForDuplicate();
                    string errorString = ValidateGroup();
                    return !string.IsNullOrEmpty(errorString) ? errorString : ValidateBirthDate();
                }

                return string.Empty;
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Resets every field inside the initializing window, so nothing is marked dirty and errors
        /// stay hidden. BirthDateText comes last, and setting it to empty also leaves BirthDate
        /// null.
        /// </summary>
        public void ClearPatientData()
        {
            IsInitializing = true;
            HasChanged = false;

            BirthDate = null;
            Birthplace = string.Empty;
            AttendingDoctorModel = null;
            FirstName = string.Empty;
            LastName = string.Empty;
            InternalCardId = string.Empty;
            ExternalPatientId = string.Empty;
            Sex = Sex.Unknown;
            InsuranceNumber = string.Empty;
            PatientImage = null;
            BirthDateText = string.Empty;

            IsInitializing = false;
        }

        /// <summary>
        /// Returns true only for a non-empty string whose only whitespace is the plain space. A
        /// tab, line break or other whitespace character, or an empty or null value, gives false.
        /// </summary>
        private static bool ContainsSymbolsForName(string contentToCheck)
        {
            if (string.IsNullOrEmpty(contentToCheck))
            {
                return false;
            }

            foreach (char c in contentToCheck)
            {
                if (char.IsWhiteSpace(c) && c != ' ')
                {
                    return false;
                }
            }

            return true;
        }

        private void AddImage()
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".*";
            dialog.Multiselect = false;
            // The filter string pairs a localized label with the listed image extensions;
            // Multiselect off means exactly one file is taken.
            dialog.Filter = CommonResources.FileSelection_ImageFiles +
                           "| *.jpg; *.jpeg; *.jpe; *.jfif; *.png; *.tiff; *.tif; *.bmp; *.gif";

            bool? result = dialog.ShowDialog();
            // A null or false dialog result means the user cancelled, and the current image stays.
            if(result.HasValue == false || result.Value == false)
            {
                return;
            }

            // Open document 
            string fileName = dialog.FileName;
            if (string.IsNullOrEmpty(Path.GetFileName(fileName)))
            {
                return;
            }

            try
            {
                // A file that is locked, gone or unreadable is logged like one that is no image.
                byte[] bytes = File.ReadAllBytes(fileName);

                using (var ms = new MemoryStream(bytes))
                {
                    var image = ImageHelper.LoadFromRemoteStream(ms, CancellationToken.None);
                    // Freezing makes the bitmap immutable and usable from any thread before it is
                    // bound to the view.
                    image.Freeze();
                    PatientImage = image;
                }
            }
            catch(Exception ex)
            {
                _logger.Error("Could not load image.", ex);
            }
        }

        /// <summary>
        /// Save is refused if a name is empty or has non-space whitespace, if the birth date or
        /// card ID fails its rule, if both identifiers are empty, or if GlobalErrorString is set.
        /// ValidateInternalCardId may set that string during this same call.
        /// </summary>
        private bool CanSave(object obj)
        {
            string date = ValidateBirthDate();
            string intCardId = ValidateInternalCardId();

            bool result = (string.IsNullOrEmpty(LastName) ||
                           ContainsSymbolsForName(LastName) == false
                           || string.IsNullOrEmpty(FirstName) ||
                           ContainsSymbolsForName(FirstName) == false
                           || string.IsNullOrEmpty(date) == false
                           || string.IsNullOrEmpty(intCardId) == false);

            if (result)
            {
                return false;
            }

            // Identifier
            if (string.IsNullOrEmpty(BirthDateText) && string.IsNullOrEmpty(InternalCardId))
            {
                return false;
            }

            // Catches the duplicate-patient message left by ValidateForDuplicate, and the card ID
            // messages set above.
            if (string.IsNullOrEmpty(GlobalErrorString) == false)
            {
                return false;
            }

            // Names not empty?
            if (string.IsNullOrEmpty(ValidateFirstName()) == false || string.IsNullOrEmpty(ValidateLastName()) == false)
            {
                return false;
            }

            return true;
        }
        private void DeleteImage()
        {
            PatientImage = null;
        }

        private bool IsInternalCardIdAlreadyExisting()
        {
            var orQueryList = new OrQueryList();
            // Matching looks for the entry in the card ID column (internal and external ids share
            // it); only an existing ID equal to the entry counts as taken.
            orQueryList.AddQueryEntry("CardId", InternalCardId, QueryOperator.Eq);

            // Any count above zero counts as taken, including a match on an external ID stored in
            // the same column.
            int result = _patientManager.GetPatientCount(orQueryList);
            return (result > 0);
        }

        private void OnCancel(object obj)
        {
            // Leaving edit mode is left entirely to the selection view model; the fields here are
            // not cleared.
            _patientSelectionViewModel.DoCancelEditMode();
        }

        private void OnSave(object obj)
        {
            // The command parameter is expected to be the editor control, so the save can be tied
            // to its window. Any other parameter gives a null window.
            var control = obj as UserControl;
            var window = control != null ? Window.GetWindow(control) : null;

            MemoryStream imageStream = null;
            var bitmapImage = PatientImage as BitmapSource;
            if (bitmapImage != null)
            {
                // The chosen image is saved with the patient, as PNG.
                imageStream = bitmapImage.ToPngStream();
            }
            else
            {
                // Without a chosen bitmap, the placeholder is shown and imageStream stays null, so
                // no image data is passed on.
                PatientImage = DummyImage;
            }

            // InternalCardId, Birthplace, InsuranceNumber and doctor are not passed into
            // PatientInfo: SavePatient reads them from this editor.
            var patientInfo = new PatientInfo(FirstName?.Trim(), LastName?.Trim(), BirthDate, ExternalPatientId, null);
            // The image stream is handed over open; this method does not dispose it.
            _patientSelectionViewModel.SavePatient(patientInfo, window, imageStream);
        }

        private string ValidateBirthDate()
        {
            // A missing birth date is valid here; ValidateGroup handles the case where no
            // identifier is given at all.
            if (_birthDate.HasValue == false)
            {
                return string.Empty;
            }

            // Rejects dates before 1880-01-01 or in the future; the sentinel from BirthDateText
            // always falls in the future branch.
            if (BirthDate < _minDateTime || BirthDate > DateTime.Now)
            {
                return PatientResources.InvalidDate;
            }

            return string.Empty;
        }

        private string ValidateFirstName()
        {
            if (string.IsNullOrEmpty(FirstName))
            {
                return PatientResources.EmptyField;
            }

            return string.Empty;
        }

        /// <summary>
        /// Validates for duplicate.
        /// </summary>
        private void ValidateForDuplicate()
        {
            // Looks up patients with the same trimmed names, birth date and external ID, and
            // compares only the first match. It is a duplicate only if that patient's card ID also
            // matches; otherwise the global error is cleared.
            string firstName = FirstName;
            string lastName = LastName;
            if (string.IsNullOrEmpty(firstName) == false)
            {
                firstName = firstName.Trim();
            }

            if (string.IsNullOrEmpty(lastName) == false)
            {
                lastName = lastName.Trim();
            }

            var patientdata = new PatientInfo(firstName, lastName, BirthDate, ExternalPatientId, null);
            IPatientModel equalPatient = _patientManager.GetPatients(patientdata).FirstOrDefault();
            if (equalPatient != null)
            {
                // TrimEnd with an empty array strips trailing whitespace, and null becomes empty,
                // so "A12  " matches "A12" and two missing IDs match each other.
                if ((equalPatient.InternalCardId ?? string.Empty).TrimEnd(new char[] { }) ==
                    (InternalCardId ?? string.Empty).TrimEnd(new char[] { }))
                {
                    GlobalErrorString = PatientResources.PatientWithSameDataAlreadyExists;
                    return;
                }
            }

            GlobalErrorString = string.Empty;
        }

        /// <summary>
        /// Requires at least one identifier: any card ID text or any BirthDate value, even the
        /// invalid-date sentinel, passes.
        /// </summary>
        private string ValidateGroup()
        {
            bool hasIntCardIdInput = string.IsNullOrEmpty(InternalCardId) == false;
            bool hasBirthDateInput = BirthDate.HasValue;

            if (hasIntCardIdInput)
            {
                return string.Empty;
            }

            if (hasBirthDateInput)
            {
                return string.Empty;
            }

            return PatientResources.EmptyField;
        }

        /// <summary>
        /// An empty card ID is allowed. Otherwise the format is checked first and uniqueness
        /// second, so DoubleEntry overwrites InvalidEntry when both apply; both also write
        /// GlobalErrorString.
        /// </summary>
        private string ValidateInternalCardId()
        {
            string errorMessage = string.Empty;

            if (string.IsNullOrEmpty(InternalCardId))
            {
                return errorMessage;
            }

            if (ContainsSymbolsForName(InternalCardId) == false)
            {
                errorMessage = PatientResources.InvalidEntry;
                GlobalErrorString = PatientResources.InvalidEntry;
            }

            // Queries the patient store on every call, which includes every indexer read and every
            // CanSave evaluation while a card ID is entered.
            if (IsInternalCardIdAlreadyExisting())
            {
                errorMessage = PatientResources.DoubleEntry;
                GlobalErrorString = PatientResources.DoubleEntry;
            }

            return errorMessage;
        }

        private string ValidateLastName()
        {
            if (string.IsNullOrEmpty(LastName))
            {
                return PatientResources.EmptyField;
            }

            return string.Empty;
        }

        #endregion

    }
}
