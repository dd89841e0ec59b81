/*
 * Turns raw binary payloads into SLIDA tokens through a SlidaBinaryTokenFactory and sorts each one
 * into a bucket. Tokens to process are returned from Parse. Unknown or undecodable payloads go to
 * UnprocessableTokens, out-of-date tokens to ExpiredTokens, and tokens addressed to another
 * station to StationIrrelevantTokenEntries, with a log line per token in ParsingInfos. These side
 * lists are filled during Parse and never cleared, so a second Parse call appends to them again.
 * Station ownership compares the token's station name with the configured one, either directly or
 * as a URI host.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.Exceptions;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProducers
{
    public class BinaryTokenParser : ITokenParser
    {
        #region Member data

        /// <summary>
        /// Stored as given, not copied; a null list is not checked here and fails in Parse's
        /// foreach.
        /// </summary>
        private readonly List<byte[]> _binaryTokens;
        private readonly string _stationName;

        private SlidaBinaryTokenFactory _binaryTokenFactory;

        #endregion

        #region Constructors

        public BinaryTokenParser(Encoding encoding, Boolean containsNewlineBytes, List<byte[]> binaryTokens,
                                 string stationName)
        {
            // Only the station name is validated here; a null encoding is rejected by the
            // factory's constructor at the end.
            if (string.IsNullOrWhiteSpace(stationName))
            {
                throw new ArgumentNullException("stationName");
            }

            _binaryTokens = binaryTokens;
            _stationName = stationName;
            ExpiredTokens = new List<ISlidaToken>();
            UnprocessableTokens = new List<TokenEntry>();
            ParsingErrors = new List<string>();
            ParsingInfos = new List<string>();
            StationIrrelevantTokenEntries = new List<TokenEntry>();
            _binaryTokenFactory = new SlidaBinaryTokenFactory(encoding, containsNewlineBytes);
        }

        #endregion

        #region ITokenParser Members

        public List<TokenEntry> UnprocessableTokens { get; private set; }
        public List<string> ParsingErrors { get; private set; }
        public List<string> ParsingInfos { get; private set; }
        public List<TokenEntry> StationIrrelevantTokenEntries { get; private set; }

        public List<ISlidaToken> ExpiredTokens { get; private set; }

        public List<TokenEntry> Parse()
        {
            List<TokenEntry> tokenEntries = new List<TokenEntry>();

            foreach (byte[] binaryToken in _binaryTokens)
            {
                try
                {
                    ISlidaToken slidaToken = _binaryTokenFactory.ProduceToken(binaryToken);
                    ParsingInfos.Add(string.Format("Parsed SLIDA Token with Type='{0}'. Content='{1}'.",
                                                   slidaToken.GetType(),
                                                   slidaToken));

                    // The order of checks decides the bucket: an expired token addressed to this
                    // station lands in ExpiredTokens, not in the returned list.
                    if (slidaToken is UnknownToken)
                    {
                        // The entry keeps the UnknownToken's Content rather than the raw
                        // binaryToken passed in.
                        UnprocessableTokens.Add(new TokenEntry(slidaToken, (slidaToken as UnknownToken).Content, false));
                    }
                    else if (slidaToken is IExpiringToken && (slidaToken as IExpiringToken).IsTokenUpToDate() == false)
                    {
                        ExpiredTokens.Add(slidaToken);
                    }
                    else if (slidaToken is IStationRelevantToken && !(slidaToken is XToken))
                    {
                        // XToken is left out of the station test in the condition above, so a
                        // current XToken reaches the final branch and is returned whatever station
                        // it names.
                        if (IsMailSlotEntryMyOwn((slidaToken as IStationRelevantToken).StationName))
                        {
                            tokenEntries.Add(new TokenEntry(slidaToken, binaryToken, true));
                        }
                        else
                        {
                            StationIrrelevantTokenEntries.Add(new TokenEntry(slidaToken, binaryToken, true));
                        }
                    }
                    else
                    {
                        tokenEntries.Add(new TokenEntry(slidaToken, binaryToken, true));
                    }
                }
                catch (SlidaInvalidDataException exception)
                {
                    // Only SlidaInvalidDataException is caught; any other exception from the
                    // factory leaves Parse and abandons the remaining payloads.
                    UnprocessableTokens.Add(new TokenEntry(new UnknownToken(binaryToken, exception.Message),
                                                           binaryToken, false));
                }
            }

            return tokenEntries;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns true on a case-insensitive match with the configured name, or when a name
        /// containing a backslash parses as a URI whose host matches. For example, with the station
        /// set to "Station1", the name \\STATION1\share\slot parses as a file URI with host
        /// "station1", which matches.
        /// </summary>
        private bool IsMailSlotEntryMyOwn(string stationName)
        {
            // A missing station name counts as foreign, so the token goes to
            // StationIrrelevantTokenEntries.
            if (string.IsNullOrWhiteSpace(stationName))
            {
                return false;
            }

            try
            {
                if (string.Equals(stationName, _stationName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }

                if( stationName.Contains(@"\"))
                {
                    var stationUri = new Uri(stationName);
                    if (string.Equals(stationUri.Host, _stationName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                // A name that can't be parsed as a URI, such as one that throws
                // UriFormatException, is logged here and treated as foreign.
                ParsingErrors.Add(string.Format("Receiving station is in wrong format: {0}, message is: {1}", stationName, exception.Message));
            }

            return false;
        }

        #endregion
    }
}
