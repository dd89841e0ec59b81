/*
 * Routes a mixed batch of Slida tokens to one processor per concrete token type and gathers all
 * their results into one list. The constructor builds each processor once, most of them from the
 * shared processing context and the N processor from services resolved from the container. It also
 * maps each token type to a delegate that filters the batch and calls the matching processor.
 * Process groups the tokens by runtime type and hands each group to its delegate; a type without
 * an entry gets a failed result per token instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Tokens;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Api.NotificationService.V1;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class SlidaTokenProcessor : ISlidaTokenProcessor
    {
        private readonly ATokenProcessor _aTokenProcessor;
        private readonly ITokenProcessor _iTokenProcessor;
        private readonly MTokenProcessor _mTokenProcessor;
        private readonly NTokenProcessor _nTokenProcessor;
        private readonly STokenProcessor _sTokenProcessor;
        private readonly TTokenProcessor _tTokenProcessor;
        private readonly UTokenProcessor _uTokenProcessor;
        private readonly XTokenProcessor _xTokenProcessor;
        /// <summary>
        /// Keys are exact runtime types, and the lookup compares them with ==, so a subclass of a
        /// mapped token type finds no entry.
        /// </summary>
        private readonly Dictionary<Type, Func<IEnumerable<ISlidaToken>, IEnumerable<TokenProcessResult>>> _tokenProcessorMap;

        public SlidaTokenProcessor(TokenProcessingContext context, IFenterixContainer container)
        {
            // The context is checked once here, before it is shared by every processor that takes
            // it.
            context.Assert();
            var init = context;
            _aTokenProcessor = new ATokenProcessor(init);
            _iTokenProcessor = new ITokenProcessor(init);
            _mTokenProcessor = new MTokenProcessor(init);

            // The N processor is the only one built from container services rather than from the
            // context.
            _nTokenProcessor = new NTokenProcessor(
                container.Resolve<ILoggerService>(),
                container.Resolve<IPatientDataService>(),
                container.Resolve<IUserManager>(),
                container.Resolve<INotificationSender>());

            _sTokenProcessor = new STokenProcessor(init);
            _tTokenProcessor = new TTokenProcessor(init);
            _uTokenProcessor = new UTokenProcessor(init);
            _xTokenProcessor = new XTokenProcessor(init);

            // Each delegate applies OfType with its own type, so it passes on only matching tokens
            // even if it is handed a wider sequence.
            _tokenProcessorMap = new Dictionary<Type, Func<IEnumerable<ISlidaToken>, IEnumerable<TokenProcessResult>>>
            {
                { typeof(AToken), x => _aTokenProcessor.Process(x.OfType<AToken>()) },
                { typeof(IToken), x => _iTokenProcessor.Process(x.OfType<IToken>()) },
                { typeof(MToken), x => _mTokenProcessor.Process(x.OfType<MToken>()) },
                { typeof(NToken), x => _nTokenProcessor.Process(x.OfType<NToken>()) },
                { typeof(SToken), x => _sTokenProcessor.Process(x.OfType<SToken>()) },
                { typeof(TToken), x => _tTokenProcessor.Process(x.OfType<TToken>()) },
                { typeof(UToken), x => _uTokenProcessor.Process(x.OfType<UToken>()) },
                { typeof(XToken), x => _xTokenProcessor.Process(x.OfType<XToken>()) }
            };
        }

        public IEnumerable<TokenProcessResult> Process(IEnumerable<ISlidaToken> tokens)
        {
            // GroupBy keeps groups in order of each type's first appearance, so results follow
            // that order and not the input order; e.g. tokens X1, S1, X2 yield results for X1, X2
            // and then S1.
            var tokenTypeGroups = tokens.GroupBy(t => t.GetType());

            var results = new List<TokenProcessResult>();
            foreach (var tokenTypeGroup in tokenTypeGroups)
            {
                // Dictionary keys are unique, so the first match is the only one; null means the
                // type has no processor.
                var processor = _tokenProcessorMap.Where(x => x.Key == tokenTypeGroup.Key).Select(p => p.Value).FirstOrDefault();
                if (processor == null)
                {
                    // Each unknown token gets its own failed result, and the message embeds the
                    // token's ToString text.
                    var tokenProcessResults = tokenTypeGroup.Select(t => new TokenProcessResult { Token = t, Success = false, Message = string.Format("Unknown token {0}", t) });
                    results.AddRange(tokenProcessResults);
                    continue;
                }
                // The group is copied into a list before the delegate is called.
                var processResult = processor(tokenTypeGroup.ToList());
                results.AddRange(processResult);
            }
            return results;
        }
    }
}
