/*
 * Wraps the raw bytes of a token that could not be parsed, together with the parse error text,
 * under the Unknown token type.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public class UnknownToken : SlidaTokenBase, IUnknownToken
    {
		public UnknownToken(byte[] content, string parsingError)
			: base(tokenType: UnknownTokenType)
		{
			Content = content;
			ParsingError = parsingError;
		}

		public byte[] Content { get; private set; }

		public string ParsingError { get; private set; }
		public static TokenType UnknownTokenType
		{
			get { return new TokenType(tokenType: "Unknown"); }
		}

		public override string ToString()
		{
			// Prints "unknown" when no error text was passed in.
			return $"TokenType: '{UnknownTokenType}'. ParsingError: '{ParsingError ?? "unknown"}'";
		}
	}
}
