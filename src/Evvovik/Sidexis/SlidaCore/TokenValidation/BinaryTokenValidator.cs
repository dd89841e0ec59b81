/*
 * Validates tokens by field length, Int64 format and birth-date rules, and validates card ids by
 * length and allowed characters. IsValid lists candidate checks and keeps those that apply to the
 * token's concrete type. It runs them lazily and returns the first failure, wrapped with the
 * token's text. All helpers are static and stateless.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    using System;
    using System.Linq;

    using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
    using Evvovik.Sidexis.SlidaCore.TokenCommon;
    using Evvovik.Sidexis.SlidaCore.Tokens;

    public static class BinaryTokenValidator
    {
        #region public functions

        /// <summary>
        /// Returns a failure for a null token; otherwise returns the first failing check, or a
        /// success with an empty message.
        /// </summary>
        public static ValidationResult IsValid(ISlidaToken slidaToken)
        {
            if (slidaToken == null)
            {
                return new ValidationResult(false, "Token is null.");
            }
            // Deferred LINQ lets FirstOrDefault stop at the first failure, so later checks never
            // run. IsApplicable is filtered before any lambda runs, so the UToken and XToken casts
            // only touch tokens of that type. Example: a UToken with short IdData names and a
            // 40-character FirstName yields "Token '<token>' is invalid. Field 'FirstName' is too
            // long: '40'".
            return
                new[]
                    {
                        new { IsApplicable = true, ValidityFunc = new Func <ValidationResult>(() => CheckStringLength("IdData.FirstName", slidaToken.IdData.FirstName, 32))},
                        new { IsApplicable = true, ValidityFunc = new Func <ValidationResult>(() => CheckStringLength("IdData.LastName", slidaToken.IdData.LastName, 32))},
                        new { IsApplicable = slidaToken is UToken, ValidityFunc = new Func <ValidationResult>(() => CheckStringLength("FirstName", ((UToken) slidaToken).FirstName, 32))},
                        new { IsApplicable = slidaToken is UToken, ValidityFunc = new Func <ValidationResult>(() => CheckStringLength("LastName", ((UToken) slidaToken).LastName, 32))},
                        new { IsApplicable = slidaToken is XToken, ValidityFunc = new Func <ValidationResult>(() => CheckTypeOfInt64("OrderNumber", ((XToken) slidaToken).OrderNumber))},
                        new { IsApplicable = true, ValidityFunc = new Func <ValidationResult>(() => CheckDateOfBirthIfProvided("DateOfBirth", slidaToken.IdData.DateOfBirth))},
                        new { IsApplicable = slidaToken is UToken, ValidityFunc = new Func <ValidationResult>(() => { var uToken = (UToken)slidaToken; return CheckDateOfBirthIfProvided("DateOfBirth", uToken.DateOfBirth); })},
                    }
                    .Where(r => r.IsApplicable)
                    .Select(f => f.ValidityFunc())
                    .Where(x => !x.IsValid)
                    .Select(x => new ValidationResult(x.IsValid, string.Format("Token '{0}' is invalid. {1}", slidaToken, x.ValidationMessage)))
                    .FirstOrDefault()
                ?? new ValidationResult(true);
        }

        private static ValidationResult CheckStringLength(string fieldName, string fieldValue, int maxLength)
        {
            // Null or whitespace-only values pass at any length. The message reports the length,
            // not the value, so 33 characters give "too long: '33'".
            if (!string.IsNullOrWhiteSpace(fieldValue)
                    && fieldValue.Length > maxLength)
            {
                return new ValidationResult(false, string.Format("Field '{0}' is too long: '{1}'", fieldName, fieldValue.Length));
            }
            return new ValidationResult(true);
        }

        private static ValidationResult CheckTypeOfInt64(string fieldName, string fieldValue)
        {
            long intValue;
            // TryParse fails on null, empty, "12.0" and values beyond the Int64 range, but accepts
            // "-5". A missing order number is therefore invalid.
            bool isValid = long.TryParse(fieldValue, out intValue);
            return (isValid) ? new ValidationResult(true) : new ValidationResult(false, string.Format("Field '{0}' is not of type Int64: '{1}'", fieldName, fieldValue));
        }

        public static bool IsValidCardId(string cardId)
        {
            if (string.IsNullOrWhiteSpace(cardId))
            {
                    return true;
            }
            // Length is measured on the trimmed text but characters on the untrimmed text, which
            // still passes because space is allowed. For example, "  AB12  " is valid, while 21
            // non-space characters are not.
            return cardId.Trim().Length <= 20 && cardId.All(IsValidCardIdCharacter);
        }

        public static bool IsValidCardIdCharacter(char inputChar)
        {
            var validSpecialChars = new char[]
            {
                ' ',
                '!',
                '"',
                '#',
                '$',
                '%',
                '&',
                '\'',
                '(',
                ')',
                '*',
                '+',
                '-',
                '.',
                '/',
                ':',
                ';',
                '<',
                '=',
                '>',
                '?',
                '@',
                '\\',
                '_',
                '`',
                '|'
            };
            // IsLetterOrDigit accepts Unicode letters such as 'é'. Punctuation absent from the
            // list, such as ',' or '[', is rejected.
            return char.IsLetterOrDigit(inputChar)
            || validSpecialChars.Contains(inputChar);
        }

        #endregion

        #region private functions

        private static ValidationResult CheckDateOfBirthIfProvided(string fieldName, string dateOfBirth)
        {
            // Only null or empty values are skipped. A whitespace-only value goes to
            // BirthDateParser.IsValidBirthDate, whose answer decides the result.
            return string.IsNullOrEmpty(dateOfBirth) || BirthDateParser.IsValidBirthDate(dateOfBirth)
                       ? new ValidationResult(true)
                       : new ValidationResult(
                             false,
                             string.Format(
                                "Field '{0}' is not a valid date: '{1}'",
                                fieldName,
                                dateOfBirth));
        }

        #endregion
    }
}
