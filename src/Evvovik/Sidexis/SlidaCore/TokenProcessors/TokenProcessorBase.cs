/*
 * Runs a subclass's single-token Process over a batch and wraps each outcome in a
 * TokenProcessResult. Because of the per-token try/catch, one failing token doesn't stop the rest.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public abstract class TokenProcessorBase<T> : ISlidaTokenProcessor<T>
        where T : ISlidaToken
    {
        #region Public methods

        public IEnumerable<TokenProcessResult> Process(IEnumerable<T> tokens)
        {
            List<TokenProcessResult> result = new List<TokenProcessResult>();

            // A null sequence throws here, outside the try, so it isn't turned into a result.
            foreach (T token in tokens)
            {
                try
                {
                    Process(token);
                    result.Add(new TokenProcessResult {Success = true, Token = token});
                }
                catch (System.Exception exception)
                {
                    // Every exception type is caught, and only its message is kept. Results come
                    // out in input order, one per token.
                    result.Add(new TokenProcessResult {Success = false, Token = token, Message = exception.Message});
                }
            }

            return result;
        }

        #endregion

        #region Protected methods

        protected abstract void Process(T token);

        #endregion
    }
}
