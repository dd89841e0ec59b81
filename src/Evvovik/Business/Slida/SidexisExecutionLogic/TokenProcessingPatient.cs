using System;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using Evvovik.Business.Import.Contracts;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.MediaImExport.FileImport;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenValidation;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// The patients of the SLIDA tokens, over the patient manager: a token's patient is the one stored patient that
    /// matches its name, birth date and external card id; tokens create it or bring it up to date.
    /// </summary>
    public class TokenProcessingPatient : ITokenProcessingPatient
    {
        private readonly IPatientManager _patientManager;
        private readonly IMediaQueryDataService _mediaQueryDataService;
        private readonly ITokenProcessingMedia _media;
        private readonly Func<IImportWorker> _importWorker;

        public TokenProcessingPatient(IPatientManager patientManager, IMediaQueryDataService mediaQueryDataService, ITokenProcessingMedia media,
            Func<IImportWorker> importWorker)
        {
            _patientManager = patientManager;
            _mediaQueryDataService = mediaQueryDataService;
            _media = media;
            _importWorker = importWorker;
        }

        public bool IsAPatientLoggedIn()
        {
            return _patientManager.CurrentPatientModel != null;
        }

        public Guid GetPatientGuid(IPatientIdentification patientIdentification)
        {
            var patient = TryGetPatientModel(patientIdentification);
            if (patient == null)
            {
                throw new FenterixInvalidDataException($"No single patient '{patientIdentification.LastName}, {patientIdentification.FirstName}' " +
                                                       $"born '{patientIdentification.DateOfBirth}' exists.");
            }

            return patient.Guid;
        }

        public IPatientModel TryGetPatientModel(IPatientIdentification patientIdentification)
        {
            var matches = _patientManager.GetPatients(patientIdentification.ToPatientInfo(), true).Take(2).ToList();
            return matches.Count == 1 ? matches[0] : null;
        }

        public IPatientLegacyModel GetPatientModel(IPatientIdentification patientIdentification)
        {
            return _patientManager.TryFindExistingPatientLegacy(patientIdentification.ToPatientInfo(), true, out _);
        }

        public bool FindOrCreatePatientAndImportImage(IMToken mToken, string slidaMediaFilePath)
        {
            var patient = _patientManager.TryGetPatient(UpdatePatient(mToken.IdData), false);
            var file = Path.Combine(slidaMediaFilePath, mToken.ImageFileName);
            DateTime acquired;
            var acquisitionDateTime = SlidaDateTimeParser.TryParseDateTime(mToken.DateOfImage, mToken.TimeOfImage, out acquired) ? acquired : (DateTime?)null;
            var mediaInfo = SlidaFileImporter.GetMediaInfo(new FileStreamProvider(file), acquisitionDateTime, mToken.ImageType);
            return _importWorker().StoreMTokenMedia(mediaInfo, patient) == StoreMTokenMediaResult.Success;
        }

        public bool PersistPatientIfChanged(Guid patientGuid, IPatientIdentification patientIdentification)
        {
            return Update(patientGuid, editModel => ApplyIdentification(editModel, patientIdentification));
        }

        public bool UpdateExistingPatientByNToken(Guid patientGuid, INToken token)
        {
            return Update(patientGuid, editModel =>
            {
                ApplyIdentification(editModel, token.IdData);
                editModel.Gender.Set(GenderConverter.Convert(token.Sex));
            });
        }

        public Guid UpdatePatient(IPatientIdentification patientIdentification)
        {
            var existing = TryGetPatientModel(patientIdentification);
            if (existing != null)
            {
                PersistPatientIfChanged(existing.Guid, patientIdentification);
                return existing.Guid;
            }

            return _patientManager.CreateOrUpdate(_patientManager.GetOrCreateFromPatientInfo(patientIdentification.ToPatientInfo())).Guid;
        }

        public bool UpdateExistingPatientByUToken(IUToken token)
        {
            var patient = TryGetPatientModel(token.IdData);
            if (patient == null)
            {
                return false;
            }

            var changed = new PatientIdentification { LastName = token.LastName, FirstName = token.FirstName, DateOfBirth = token.DateOfBirth, ExternalCardId = token.ExternalCardId };
            if (!ChangeValidation.CombinationOfChangesIsAllowed(patient.ToPatientInfo(), changed.ToPatientInfo(), true))
            {
                return false;
            }

            return Update(patient.Guid, editModel =>
            {
                ApplyIdentification(editModel, changed);
                editModel.Gender.Set(GenderConverter.Convert(token.Sex));
            });
        }

        public Guid UpdateExistingPatientByXtoken(IXToken token)
        {
            var patient = TryGetPatientModel(token.IdData);
            if (patient == null)
            {
                return Guid.Empty;
            }

            Update(patient.Guid, editModel => editModel.Gender.Set(GenderConverter.Convert(token.Sex)));
            return patient.Guid;
        }

        public bool IsCurrentPatientForAx(IPatientIdentification patientIdentification)
        {
            var current = _patientManager.CurrentPatientModel;
            return current != null && TryGetPatientModel(patientIdentification)?.Guid == current.Guid;
        }

        public bool DoesImageNumberBelongToPatient(IPatientModel patientModel, string imageNumber)
        {
            var mediaGuid = _media.TryGetMediaGuid(imageNumber);
            return mediaGuid != Guid.Empty && _mediaQueryDataService.DoesPatientBelongToMediaList(new[] { mediaGuid }, patientModel.Guid);
        }

        public void UndeletePatientModel(IPatientLegacyModel patientModel)
        {
            _patientManager.UndeletePatientLegacy(patientModel);
        }

        /// <summary>
        /// Applies the token's data to the stored patient and saves it when that changed anything.
        /// </summary>
        private bool Update(Guid patientGuid, Action<IPatientEditModel> apply)
        {
            var patient = _patientManager.TryGetPatient(patientGuid, false);
            if (patient == null)
            {
                return false;
            }

            var editModel = _patientManager.GetEditModel(patient);
            apply(editModel);
            if (!editModel.IsModelChanged)
            {
                return false;
            }

            _patientManager.CreateOrUpdate(editModel);
            return true;
        }

        /// <summary>
        /// Names and birth date as the token gives them; its card id, where it gives one, as the external card id.
        /// </summary>
        private static void ApplyIdentification(IPatientEditModel editModel, IPatientIdentification patientIdentification)
        {
            editModel.FirstName.Set(patientIdentification.FirstName);
            editModel.LastName.Set(patientIdentification.LastName);
            editModel.BirthDate.Set(BirthDateParser.Parse(patientIdentification.DateOfBirth));
            if (!string.IsNullOrWhiteSpace(patientIdentification.ExternalCardId))
            {
                editModel.CardId.Set(patientIdentification.ExternalCardId.Trim());
                editModel.IsCardIdExternal.Set(true);
            }
        }

        /// <summary>
        /// The image file of an M token.
        /// </summary>
        private sealed class FileStreamProvider : IStreamProvider
        {
            public FileStreamProvider(string filepath)
            {
                Filepath = filepath;
            }

            public string Filepath { get; }

            public Stream ProvideStream() => File.OpenRead(Filepath);
        }
    }
}
