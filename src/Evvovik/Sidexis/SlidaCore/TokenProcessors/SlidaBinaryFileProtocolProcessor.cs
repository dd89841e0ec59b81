/*
 * Drains a shared binary mailbox file of SLIDA tokens for one station and sends them to token
 * processing in a fixed order. Process reads every byte line and parses it for this station, then
 * rewrites the file with only the lines the parser marks irrelevant to the station. It then
 * validates the tokens, filters X tokens by order number, and processes N and U tokens, then the
 * other non-A/X tokens in bulks of 500, and finally A and X tokens through a batch processor.
 * Entries that processor puts into its A-token list are appended back to the mailbox, and every
 * unprocessable entry is reported as a warning and appended to unprocessable.log beside the
 * mailbox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.FileHandling;
using Evvovik.Sidexis.SlidaCore.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenValidation;


namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{

    /// <summary>
    /// Processing SLIDA Tokens comming from mailslot.
    /// </summary>
    public class SlidaBinaryFileProtocolProcessor
    {
        #region MEMBERS
        /// <summary>
        /// Folder of the mailbox file, where unprocessable.log is written; when it is null or empty
        /// the log file is skipped.
        /// </summary>
        private readonly string _directoryName;
        private readonly ISlidaTokenProcessor _slidaTokenProcessor;
        private readonly TokenProcessingContext _tokenProcessingContext;
        private readonly string _stationName;
        /// <summary>
        /// Passed unchanged to every BinaryFileOverwriter and BinaryFileAppender this class opens.
        /// </summary>
        private readonly int _fileOpenMaxTries;
        /// <summary>
        /// Largest number of tokens handed to _slidaTokenProcessor.Process in one call.
        /// </summary>
        private const int BULK_SIZE = 500;
        #endregion
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SlidaBinaryFileProtocolProcessor"/> class.
        /// </summary>
        /// <param name="tokenProcessingContext">The token processing context.</param>
        /// <param name="stationName">Name of the station.</param>
        /// <param name="fileOpenMaxTries">Number of times BinaryFileAppender will try to open a file.(Open Timeout) [>= 1] </param>
        /// <param name="container">An <see cref="IFenterixContainer"/> that can be used to resolve contracts.</param>
        /// <exception cref="System.ArgumentException">stationName</exception>
        public SlidaBinaryFileProtocolProcessor(TokenProcessingContext tokenProcessingContext, string stationName, int fileOpenMaxTries, IFenterixContainer container)
        {
            if (string.IsNullOrWhiteSpace(stationName))
            {
                throw new ArgumentException("stationName");
            }
            // Asserts the context before any field is set, so a failing context leaves no
            // half-built instance.
            tokenProcessingContext.Assert();
            _stationName = stationName;
            _fileOpenMaxTries = fileOpenMaxTries;
            _tokenProcessingContext = tokenProcessingContext;
            _slidaTokenProcessor = new SlidaTokenProcessor(tokenProcessingContext, container);
            // A bare mailbox name such as "mailbox.bin" gives an empty directory, which later
            // turns off unprocessable.log.
            _directoryName = Path.GetDirectoryName(tokenProcessingContext.Configuration.GetMailboxFileName());
            ProcessingWarnings = new List<string>();
            ProcessingErrors = new List<string>();
            ProcessingInfos = new List<string>();
        }

        #endregion
        #region properties

        /// <summary>
        /// Gets the list of the recently emerged processing infos.
        /// </summary>
        /// <value>
        /// The processing infos.
        /// </value>
        public List<string> ProcessingInfos { get; protected set; }

        /// <summary>
        /// Gets the list of the recently emerged processing warnings.
        /// </summary>
        /// <value>
        /// The processing warnings.
        /// </value>
        public List<string> ProcessingWarnings { get; protected set; }

        /// <summary>
        /// Gets the list of the recently emerged processing errors.
        /// </summary>
        /// <value>
        /// The processing errors.
        /// </value>
        public List<string> ProcessingErrors { get; protected set; }
        #endregion

        #region methods

        /// <summary>
        /// Read and processes SLIDA tokens.
        /// </summary>
        public void Process()
        {
            // Starts empty so the finally block has nothing to report if reading or parsing throws
            // before the parser's list is taken over.
            var unprocessableMailslotData = new List<TokenEntry>();
            try
            {
                // The three lists hold only the messages of the current run.
                ProcessingWarnings.Clear();
                ProcessingErrors.Clear();
                ProcessingInfos.Clear();

                string path = _tokenProcessingContext.Configuration.GetMailboxFileName();
                List<TokenEntry> tokenEntries;
                using (var fileOverwriter = new BinaryFileOverwriter(path, _tokenProcessingContext.SlidaEncoding, _fileOpenMaxTries))
                {
                    var byteLines = fileOverwriter.ReadByteLines();
                    // An empty mailbox returns without rewriting the file; the finally block then
                    // finds no entries.
                    if (byteLines.Count == 0)
                    {
                        return;
                    }

                    var slidaModel = new BinaryTokenParser(_tokenProcessingContext.SlidaEncoding, true, byteLines, _stationName);
                    ProcessingInfos.AddRange(slidaModel.ParsingInfos);
                    tokenEntries = slidaModel.Parse();
                    var stationIrrelevantTokenEntries = slidaModel.StationIrrelevantTokenEntries;
                    List<byte[]> irrelevantTokensByteLines = stationIrrelevantTokenEntries.Select(x => x.Data).ToList();
                    // After this rewrite the lines parsed for this station exist only in memory;
                    // the only ones written back to the mailbox are the A-token entries appended
                    // at the end.
                    fileOverwriter.OverWriteByteLines(irrelevantTokensByteLines);

                    // Takes over the parser's own list object, so every later Add also lands in
                    // slidaModel.UnprocessableTokens.
                    unprocessableMailslotData = slidaModel.UnprocessableTokens;

                    List<ISlidaToken> expiredTokens = slidaModel.ExpiredTokens;
                    ProcessingWarnings.AddRange(expiredTokens.Select(et => string.Format("Token '{0}' is expired.", et)).ToList());
                }

                if (tokenEntries.Count == 0)
                {
                    return;
                }

                var validationResults = tokenEntries.Select(x => new
                {
                    TokenEntry = x,
                    Validity = BinaryTokenValidator.IsValid(x.Token)
                }).ToList();

                // Splits the entries by validator result: invalid ones are reported and logged,
                // valid ones go on.
                unprocessableMailslotData.AddRange(validationResults.Where(x => !x.Validity.IsValid).Select(x => x.TokenEntry));
                tokenEntries = validationResults.Where(x => x.Validity.IsValid).Select(x => x.TokenEntry).ToList();
                //Some Orders are not applicable currently, ignore these XTokens
                IList<long> alreadyExistingExternalOrderIds = _tokenProcessingContext.Order.GetAlreadyExistingExternalOrders();
                // Drops X tokens whose order number is unparseable or already exists as an
                // external order.
                tokenEntries = SlidaBinaryFileProtocolProcessor.CheckSyntax(tokenEntries, unprocessableMailslotData, alreadyExistingExternalOrderIds);

                // N and U tokens are processed before every other kind; each pass returns only the
                // entries it did not take.
                tokenEntries = this.ProcessSpecificTokens(tokenEntries, unprocessableMailslotData, entry => entry.Token is NToken || entry.Token is UToken);
                // Second pass takes everything except N, U, A and X, so afterwards only A and X
                // entries remain.
                tokenEntries = this.ProcessSpecificTokens(tokenEntries, unprocessableMailslotData, entry => !(entry.Token is NToken)
                                                                                                            && !(entry.Token is UToken)
                                                                                                            && !(entry.Token is AToken)
                                                                                                            && !(entry.Token is XToken));
                var unprocessableATokens = new List<TokenEntry>();
                AxTokenBatchProcessor tokenBatchProcessor = new AxTokenBatchProcessor(_tokenProcessingContext, _slidaTokenProcessor);
                // The two configuration flags decide how the batch processor treats orders;
                // failures go to unprocessableMailslotData, deferred A tokens to
                // unprocessableATokens.
                tokenBatchProcessor.ProcessAandXTokens(tokenEntries, unprocessableATokens, unprocessableMailslotData, _tokenProcessingContext.Configuration.GetIsAcceptOrdersAfterPatientLogin(), _tokenProcessingContext.Configuration.GetOrdersCanBeAcceptedHere());

                if (!unprocessableATokens.Any())
                {
                    return;
                }

                // Appends after the station-irrelevant lines written earlier, so these A tokens
                // are read again on the next Process call.
                using (var fileAppender = new BinaryFileAppender(path, _tokenProcessingContext.SlidaEncoding, _fileOpenMaxTries))
                {
                    fileAppender.AppendByteList(unprocessableATokens.Select(x => x.Data).ToList());
                }
            }
            finally
            {
                // Runs on every early return and on exceptions, so defects found so far are still
                // warned about and logged.
                if (unprocessableMailslotData.Any())
                {
                    ProcessingWarnings.AddRange(unprocessableMailslotData.Select(ut => string.Format("Token '{0}' is unprocessable.", ut)).ToList());
                    if (!string.IsNullOrWhiteSpace(_directoryName))
                    {
                        // Logs the raw byte lines, not the parsed tokens, so they keep the mailbox
                        // format.
                        using (var fileAppender = new BinaryFileAppender(Path.Combine(_directoryName, "unprocessable.log"), _tokenProcessingContext.SlidaEncoding, _fileOpenMaxTries))
                        {
                            fileAppender.AppendByteList(unprocessableMailslotData.Select(x => x.Data).ToList());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes the specific tokens.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="unprocessableMailslotData">The unprocessable mailslot data.</param>
        /// <param name="tokenToProcessPredicate">Filter for selecting tokens to be processed.</param>
        /// <returns></returns>
        private List<TokenEntry> ProcessSpecificTokens(List<TokenEntry> tokens, List<TokenEntry> unprocessableMailslotData, Func<TokenEntry, bool> tokenToProcessPredicate)
        {
            // Materialized once, so the batches, the defect lookup and the final Except all work
            // on the same selection.
            TokenEntry[] specificTokensEntries = tokens.Where(tokenToProcessPredicate).ToArray();

            var numberOfBulks = CalculateNumberOfBulks(specificTokensEntries);

            for (var bulkPosition = 0; bulkPosition < numberOfBulks; bulkPosition++) 
            {
                var tokensEntries = GetBulkOfTokensEntries(specificTokensEntries, bulkPosition);
                // Only the tokens are passed on; results are matched back to their raw entries
                // through the defect tokens below.
                IEnumerable<TokenProcessResult> tokenProcessResult = _slidaTokenProcessor.Process(tokensEntries.Select(b => b.Token));

                foreach (DefectToken defectToken in GetDefectTokens(tokenProcessResult))
                {
                    // Looks up the raw bytes of a failed token; First throws if no entry's Token
                    // equals the returned one.
                    var originalEntry = specificTokensEntries.First(t => t.Token == defectToken.Token);
                    // Wraps the failure in a DefectToken, which carries the processor's message,
                    // while keeping the original bytes for the log.
                    unprocessableMailslotData.Add(new TokenEntry(defectToken, originalEntry.Data, false));
                }
            }

            // Removes the selected entries whether they succeeded or failed; Except also drops
            // duplicate entries from the result.
            return tokens.Except(specificTokensEntries).ToList();
        }

        /// <summary>
        /// Gets the defect tokens.
        /// </summary>
        /// <param name="tokenProcessResult">The token process result.</param>
        /// <returns></returns>
        private static IEnumerable<DefectToken> GetDefectTokens(IEnumerable<TokenProcessResult> tokenProcessResult)
        {
            // Lazy: the results are filtered and wrapped only while the caller enumerates them.
            return tokenProcessResult.Where(r => !r.Success).Select(r => new DefectToken(r.Token, r.Message));
        }

        /// <summary>
        /// Gets the bulk of tokens entries to be processed at once.
        /// </summary>
        /// <param name="specificTokensEntries">The specific tokens entries.</param>
        /// <param name="bulkNumber">The bulk number.</param>
        /// <returns></returns>
        private static IEnumerable<TokenEntry> GetBulkOfTokensEntries(TokenEntry[] specificTokensEntries, int bulkNumber)
        {
            // For bulk 2 this skips 1000 entries and takes up to 500, so with 1201 entries it
            // yields the last 201.
            return specificTokensEntries
                .Skip(bulkNumber * BULK_SIZE)
                .Take(BULK_SIZE);
        }

        /// <summary>
        /// Calculates the number of bulks.
        /// </summary>
        /// <param name="specificTokensEntries">The specific tokens entries.</param>
        /// <returns></returns>
        private static int CalculateNumberOfBulks(TokenEntry[] specificTokensEntries)
        {
            // Rounds up so a partial bulk counts: 1201 entries give ceil(2.402) = 3 bulks, and 0
            // entries give 0, so the loop never runs.
            return (int)Math.Ceiling(specificTokensEntries.Count() / Convert.ToDouble(BULK_SIZE));
        }

        /// <summary>
        /// Passes non-X entries through in order; an X entry passes only if its OrderNumber parses
        /// as a long that is not among existingExternalOrderIds, otherwise it is added to
        /// unprocessableMailslotData.
        /// </summary>
        public static List<TokenEntry> CheckSyntax(List<TokenEntry> originalEntryList, List<TokenEntry> unprocessableMailslotData, IList<long> existingExternalOrderIds)
        {
            List<TokenEntry> resultList = new List<TokenEntry>();
            foreach (TokenEntry original in originalEntryList)
            {
                if (original.Token is XToken)
                {
                    long orderNumber;
                    // A non-numeric or out-of-range order number, such as "A12", fails TryParse
                    // and marks the entry unprocessable.
                    if (Int64.TryParse(((XToken)original.Token).OrderNumber, out orderNumber))
                    {
                        // With existing ids [123], an X token with OrderNumber "123" is rejected
                        // and one with "124" passes.
                        if (!existingExternalOrderIds.Contains(orderNumber))
                        {
                            resultList.Add(original);
                        }
                        else
                        {
                            unprocessableMailslotData.Add(original);
                        }
                    }
                    else
                    {
                        unprocessableMailslotData.Add(original);
                    }
                    
                }
                else
                {
                    resultList.Add(original);
                }
            }
            return resultList;
        }

        #endregion
    }
}
