/*
 * Handles T tokens: the constructor checks the context, and Process only checks that the token is
 * not null.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class TTokenProcessor : TokenProcessorBase<TToken>
    {
        private TokenProcessingContext _context;

        public TTokenProcessor(TokenProcessingContext context)
        {
            context.Assert();
            _context = context;
        }

        protected override void Process(TToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }
        }
    }
}
