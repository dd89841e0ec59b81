/*
 * Checks a MediaBaseDescriptorDto before insert or update and collects the names of failing fields
 * in one ValidationResult created with the validator. EnsureInsertable requires no key and an
 * unused logical name, EnsureUpdatable requires that the key and the logical name each already
 * exist, and both then run the field checks of EnsureDescriptorIsValid. Storage checks go through
 * IMediaBaseDescriptorDataService searches.
 */
using System;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Types;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    public class MediaBaseDescriptorValidator
    {
        /// <summary>
        /// Allowed classic take types, compared by exact equality against the upper-cased last two
        /// characters, so entries containing ? match only a literal ?.
        /// </summary>
        private static readonly string[] TAKETYPES = { "XI", "XP", "XC", "XS", "XV", "VI", "VF", "VC", "GR", "X?", "V?", "??" };

        private readonly MediaBaseDescriptorDto _dto;
        private readonly IMediaBaseDescriptorDataService _mediaBaseDescriptorDataService;
        private readonly ValidationResult _validationResult;

        public MediaBaseDescriptorValidator(MediaBaseDescriptorDto dto, IMediaBaseDescriptorDataService mediaBaseDescriptorDataService)
        {
            _dto = dto;
            _mediaBaseDescriptorDataService = mediaBaseDescriptorDataService;
            // Every Ensure method adds to this one instance and returns it, so repeated or
            // combined calls accumulate violations, possibly naming the same field twice.
            _validationResult = new ValidationResult();
        }

        public ValidationResult EnsureUpdatable()
        {
            EnsureDescriptorWithKeyExists();
            // The key and logical name lookups are separate queries, so each only proves that some
            // descriptor holds that value.
            EnsureDescriptorWithLogicalNameExists();
            EnsureDescriptorIsValid();

            return _validationResult;
        }

        public ValidationResult EnsureInsertable()
        {
            EnsureKeyIsNotAssigned();
            EnsureDescriptorWithLogicalNameDoesNotExist();
            EnsureDescriptorIsValid();

            return _validationResult;
        }

        public ValidationResult EnsureDescriptorIsValid()
        {                                        
            if (string.IsNullOrWhiteSpace(_dto.LogicalName))            
                _validationResult.Violations.Add("LogicalName");                        

            // Blank region text passes; otherwise the text is split on commas and semicolons with
            // empty pieces dropped, and each piece must parse as AnatomicRegionName with
            // Enum.TryParse, ignoring case, so "a;;b" checks a and b.
            if (!string.IsNullOrWhiteSpace(_dto.DefaultAnatomicRegions) &&
                !_dto.DefaultAnatomicRegions.Split(new[] {",", ";"}, StringSplitOptions.RemoveEmptyEntries).All(IsValidLogicalName))
                _validationResult.Violations.Add("DefaultAnatomicRegions");

            EnsureClassicTakeTypeValid();

            return _validationResult;
        }

        private static bool IsValidLogicalName(string anatomicalRegionName)
        {            
            return Enum.TryParse(anatomicalRegionName, true, out AnatomicRegionName _);
        }

        private void EnsureKeyIsNotAssigned()
        {
            // Key 0 counts as unassigned; any other key is a violation for an insert.
            if (_dto.Key != 0)
                _validationResult.Violations.Add("Key");
        }

        private void EnsureDescriptorWithKeyExists()
        {
            var mediaBaseDescriptorKeyQuery = new AndQueryList();            
            mediaBaseDescriptorKeyQuery.AddQueryEntry("Key", _dto.Key);

            // Only whether any row comes back matters, so the first page of size 5 is enough.
            var isKeyInDatabase = _mediaBaseDescriptorDataService.SearchMediaBaseDescriptorDtos(mediaBaseDescriptorKeyQuery, 5, 0).Any();
            if (!isKeyInDatabase)
                _validationResult.Violations.Add("Key");
        }

        private void EnsureDescriptorWithLogicalNameExists()
        {
            var mediaBaseDescriptorLogicalNameQuery = new AndQueryList();            
            mediaBaseDescriptorLogicalNameQuery.AddQueryEntry("LogicalName", _dto.LogicalName);

            var isLogicalNameInDatabase = _mediaBaseDescriptorDataService.SearchMediaBaseDescriptorDtos(mediaBaseDescriptorLogicalNameQuery, 5, 0).Any();
            if (!isLogicalNameInDatabase)
                _validationResult.Violations.Add("LogicalName");
        }

        private void EnsureDescriptorWithLogicalNameDoesNotExist()
        {
            var mediaBaseDescriptorLogicalNameQuery = new AndQueryList();
            mediaBaseDescriptorLogicalNameQuery.AddQueryEntry("LogicalName", _dto.LogicalName);

            var isLogicalNameInDatabase = _mediaBaseDescriptorDataService.SearchMediaBaseDescriptorDtos(mediaBaseDescriptorLogicalNameQuery, 5, 0).Any();
            if (isLogicalNameInDatabase)
                _validationResult.Violations.Add("LogicalName");
        }

        private void EnsureClassicTakeTypeValid()
        {
            // A null take type skips the check, while an empty or whitespace-only one is a
            // violation.
            if (_dto.ClassicTakeType == null) return;

            var takeType = _dto.ClassicTakeType.Trim();

            const int TAKE_TYPE_LENGTH = 2;

            if (String.IsNullOrWhiteSpace(takeType) || takeType.Length < TAKE_TYPE_LENGTH)
                _validationResult.Violations.Add("ClassicTakeType");
            else
            {
                // Only the last two characters count: " abxp " trims to "abxp", its tail "xp"
                // becomes "XP", which is listed, so there is no violation; "q" is shorter than two
                // and fails.
                takeType = takeType.Substring(takeType.Length - TAKE_TYPE_LENGTH, TAKE_TYPE_LENGTH).ToUpper();

                if (TAKETYPES.All(t => t != takeType))
                {
                    _validationResult.Violations.Add("ClassicTakeType");
                }
            }
        }
    }
}
