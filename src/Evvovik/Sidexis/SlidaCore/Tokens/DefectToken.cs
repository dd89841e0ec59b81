/*
 * Pairs a token with an error message under the "Defect" type tag and formats both as text.
 */
namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
    using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;

    public class DefectToken : 
        SlidaTokenBase, 
        IDefectToken
    {
        #region construction

        /// <summary>
        /// Both arguments are stored as given, and nothing here rejects null.
        /// </summary>
        public DefectToken(ISlidaToken slidaToken, string errorMessage)
            : base(DefectTokenType)
        {
            Token = slidaToken;
            ErrorMessage = errorMessage;
        }

        #endregion

        #region properties

        public ISlidaToken Token { get; private set; }

        public static TokenType DefectTokenType
        {
            get { return new TokenType("Defect"); }
        }

        public string ErrorMessage
        {
            get; private set;
        }
        #endregion

        #region public functions

        public override string ToString()
        {
            // A null ErrorMessage prints as "unknown error". A null Token prints as empty text,
            // because string.Format turns null arguments into empty strings.
            return string.Format("TokenType='{0}'. ErrorMessage='{1}'. Token='{2}'",
                DefectTokenType, ErrorMessage ?? "unknown error", Token);
        }

        #endregion
    }
}
