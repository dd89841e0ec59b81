/*
 * Nested helpers for PatientManager that fill a patient DTO, save patient images and map DTOs.
 * PatientCompactContext normalizes incoming values and writes them into one shared
 * PatientCompactDto, and UpdateUserAsync saves an attending-doctor edit through the owner's user
 * manager and stores the returned key. PatientImageUploader uses a context's owner and
 * cancellation token to save an image under a patient model's Guid. DelegateCache exposes a shared
 * instance, static delegate fields, and methods that turn an ImpedimentDto key into an Impediment
 * or pick a session's Guid.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement {
    public sealed partial class PatientManager : IPatientManager {
        private sealed partial class PatientCompactContext {
            /// <summary>
            /// UpdateUserAsync and PatientImageUploader reach the user manager and image saving
            /// through this field, so it must be set before either runs.
            /// </summary>
            internal PatientManager Owner;
            /// <summary>
            /// Every setter writes into this instance, so it must be non-null before any setter is
            /// called.
            /// </summary>
            internal PatientCompactDto dto;
            internal System.Threading.CancellationToken cancellationToken;

            internal void SetFirstName(string value) {
                // Null stays null; " Anna " is stored as "Anna".
                dto.FirstName = value?.Trim();
            }

            internal void SetLastName(string value) {
                dto.LastName = value?.Trim();
            }

            internal void SetBirthDate(DateTime? value) {
                dto.BirthDate = value;
            }

            internal void SetEntryDate(DateTime value) {
                dto.EntryDate = value;
            }

            internal void SetCardId(string value) {
                // An empty char array makes TrimEnd remove trailing whitespace only, so "A12  "
                // becomes "A12" while leading spaces stay. An all-blank value such as "   " ends
                // up as "", which the check below stores as null.
                var cardId = value?.TrimEnd(Array.Empty<char>());
                if( cardId == string.Empty ) {
                    cardId = null;
                }
                dto.CardId = cardId;
            }

            internal void SetBirthPlace(string value) {
                dto.BirthPlace = value?.Trim();
            }

            internal void SetInsuranceNumber(string value) {
                dto.InsuranceNumber = value?.Trim();
            }

            internal void SetIsCardIdExternal(bool value) {
                dto.IsCardIdExternal = value;
            }

            internal void SetGender(Sex value) {
                dto.Gender = value;
            }

            internal void SetLatestMediaDate(DateTime? value) {
                dto.LatestMediaDate = value;
            }

            internal async Task UpdateUserAsync(IUserEditModel value) {
                // The DTO is captured before the await, so the key goes to the DTO that was
                // current when the call started. If the user manager call throws,
                // AttendingDoctorId keeps its old value.
                var patientDto = dto;
                var user = await Owner._userManager.CreateOrUpdateAsync(value, cancellationToken).ConfigureAwait(false);
                patientDto.AttendingDoctorId = user.Key;
            }
        }

        private sealed class PatientImageUploader {
            public IPatientModel newModel;
            public PatientCompactContext Editor;

            internal Task SaveImageAsync(MemoryStream value) {
                // Both newModel and Editor must be set first; the stream is passed on as given.
                return Editor.Owner.SavePatientImageAsync(newModel.Guid, value, Editor.cancellationToken);
            }
        }

        [Serializable]
        private sealed class DelegateCache {
            public static readonly DelegateCache Instance = new DelegateCache();
            public static Func<ImpedimentDto, VelnoLin.Fundamentals.Contracts.Impediment> ImpedimentByKey;
            public static Func<ImpedimentDto, VelnoLin.Fundamentals.Contracts.Impediment> ImpedimentByStringKey;
            public static Func<ImpedimentDto, VelnoLin.Fundamentals.Contracts.Impediment> ImpedimentByKeyAlt;
            public static Func<MediaSessionDto, Guid> SessionGuidSelector;
            public static Func<ImpedimentDto, VelnoLin.Fundamentals.Contracts.Impediment> ImpedimentByStringKeyAlt;

            /// <summary>
            /// This mapper and the three other Impediment mappers each build the Impediment from
            /// the DTO's Key alone and ignore its other fields.
            /// </summary>
            internal VelnoLin.Fundamentals.Contracts.Impediment MapImpediment(ImpedimentDto impedimentDto) {
                return new VelnoLin.Fundamentals.Contracts.Impediment(impedimentDto.Key);
            }

            internal VelnoLin.Fundamentals.Contracts.Impediment MapImpedimentByStringKey(ImpedimentDto impedimentDto) {
                return new VelnoLin.Fundamentals.Contracts.Impediment(impedimentDto.Key);
            }

            internal VelnoLin.Fundamentals.Contracts.Impediment MapImpedimentAlt(ImpedimentDto impedimentDto) {
                return new VelnoLin.Fundamentals.Contracts.Impediment(impedimentDto.Key);
            }

            internal Guid GetSessionGuid(MediaSessionDto session) {
                return session.Guid;
            }

            internal VelnoLin.Fundamentals.Contracts.Impediment MapImpedimentByStringKeyAlt(ImpedimentDto impedimentDto) {
                return new VelnoLin.Fundamentals.Contracts.Impediment(impedimentDto.Key);
            }
        }
    }
}
