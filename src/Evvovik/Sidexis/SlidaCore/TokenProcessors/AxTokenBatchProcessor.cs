/*
 * Sorts one batch of mailslot token entries into tokens to run now, entries to leave queued, and
 * defect entries, then runs the chosen tokens through the injected ISlidaTokenProcessor.
 * ProcessAandXTokens first asks AnalyzeXTokens for order (X) tokens, and a lone auto-accept X
 * token is processed by itself and ends the call. Otherwise
 * AnalyzeATokensWhenXTokensAreNotRelevant picks the non-A tokens plus one group of A tokens, and
 * each is processed on its own. The caller owns all three lists: entryList may be edited in place
 * (X tokens removed, order reversed), while remainingMailslotData and unprocessableMailslotData
 * only receive additions. Every patient lookup goes through the shared TokenProcessingContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenValidation;
using VelnoLin.Business.PatientManagement.Contracts;


namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class AxTokenBatchProcessor
    {
        private readonly ISlidaTokenProcessor _slidaTokenProcessor;
        private readonly TokenProcessingContext _processingContext;

        public AxTokenBatchProcessor(TokenProcessingContext processingContext, ISlidaTokenProcessor slidaTokenProcessor)
        {
            if (processingContext == null)
            {
                throw new ArgumentNullException("processingContext");
            }
            if (slidaTokenProcessor == null)
            {
                throw new ArgumentNullException("slidaTokenProcessor");
            }
            _processingContext = processingContext;
            _slidaTokenProcessor = slidaTokenProcessor;
        }

        /// <summary>
        /// This is the new method intented to be used for processing latest &lt;A.. &lt;X.. tokens 
        /// </summary>
        /// <param name="entryList"></param>
        /// <param name="remainingMailslotData"></param>
        /// <param name="unprocessableMailslotData"></param>
        /// <param name="acceptOrdersAfterPatientLogin"></param>
        /// <param name="ordersCanBeAcceptedHere"></param>
        public void ProcessAandXTokens(List<TokenEntry> entryList, List<TokenEntry> remainingMailslotData, List<TokenEntry> unprocessableMailslotData,bool acceptOrdersAfterPatientLogin, bool ordersCanBeAcceptedHere)
        {
            // When orders cannot be accepted here, AnalyzeXTokens first moves every X token out of
            // entryList into remainingMailslotData, so the A path below never sees them.
            List<TokenEntry> ourXTokens = AnalyzeXTokens(entryList, remainingMailslotData, acceptOrdersAfterPatientLogin, ordersCanBeAcceptedHere);
            // Only a lone X token flagged for auto-accept takes this path; when there are several
            // X tokens, AnalyzeXTokens flags them all false, so they fall through to the A path.
            if (ourXTokens.Count == 1 && ((XToken)ourXTokens.First().Token).IsAutoAccept)
            {
                try
                {
                    TokenProcessResult result = _slidaTokenProcessor.Process(new ISlidaToken[] { ourXTokens[0].Token }).FirstOrDefault();
                    // The processor reports a failure as a result, not as an exception; it becomes a defect entry too.
                    if (result != null && !result.Success)
                    {
                        unprocessableMailslotData.Add(new TokenEntry(new DefectToken(ourXTokens[0].Token, string.Format("Exception while trying to perform token action, Message='{0}'", result.Message)), ourXTokens[0].Data, false));
                    }
                    _processingContext.Logger.LogInfo(string.Format("SLIDA IN: Token processed, token is: {0}", ourXTokens[0].Token));
                }
                catch (Exception ex)
                {
                    DefectToken defectToken = new DefectToken(ourXTokens[0].Token, string.Format("Exception while trying to perform token action, Message='{0}'", ex.Message));
                    unprocessableMailslotData.Add(new TokenEntry(defectToken, ourXTokens[0].Data, false));
                }
                
                return; // Work on only one X token at, the next X token needs acknowledgement of *this* to proceed
            }

            // Reached with zero X tokens, several, or one that is not auto-accept. An order number
            // that long.Parse cannot read throws inside this call, which is outside any try, so
            // the exception leaves this method.
            List<TokenEntry> relevantAs = AnalyzeATokensWhenXTokensAreNotRelevant(entryList, unprocessableMailslotData);

            foreach (TokenEntry tokenEntry in relevantAs)
            {
                try
                {
                    IEnumerable<TokenProcessResult> results = _slidaTokenProcessor.Process(new ISlidaToken[] { tokenEntry.Token });
                    // An empty result set counts as a failure. Such entries go back to
                    // remainingMailslotData so they stay queued, whereas a thrown exception turns
                    // the entry into a defect below.
                    if (!results.Any() || results.First().Success == false)
                    {
                        remainingMailslotData.Add(tokenEntry); //this token should not be removed from mailslot queue because it was not successfully processed in commit action
                    }

                    _processingContext.Logger.LogInfo(string.Format("SLIDA IN: Token processed, token is: {0}", tokenEntry.Token));
                }
                catch (Exception ex)
                {
                    DefectToken defectToken = new DefectToken(tokenEntry.Token, string.Format("Exception while trying to perform token action, Message='{0}'", ex.Message));
                    unprocessableMailslotData.Add(new TokenEntry(defectToken, tokenEntry.Data, false));
                }
            }


        }

        /// <summary>
        /// The A token analyzer when it is found that there are X-tokens but none of them can 
        /// be "auto completed".
        /// 
        /// This routine only selects A-tokens without image number. It also allows XToken which 
        /// are ok as analyzed
        /// </summary>
        /// <param name="entryList"></param>
        /// <param name="unprocessableMailslotData"></param>
        /// <returns></returns>
        private List<TokenEntry> AnalyzeATokensWhenXTokensAreNotRelevant(List<TokenEntry> entryList, List<TokenEntry> unprocessableMailslotData)
        {
            // Newest image-numbered A token taken so far. It stays null until the first one is
            // taken, and while it is null TokensAreCorresponding accepts any token.
            AToken lastATokenWithImageNo = null;
            List<TokenEntry> relevantTokens = new List<TokenEntry>();
            // X tokens that share an order number with an earlier X token in entryList; only the
            // first token of each order number stays out of this list.
            List<XToken> signedOffXTokens = GetXTokensToSkipDueToSameOrderNum(entryList.Select(x => x.Token).OfType<XToken>()).ToList();

            // First pass keeps, in their original order, all tokens that are not A tokens, except
            // duplicate-order X tokens, which become defects.
            foreach (TokenEntry tokenEntry in entryList)
            {
                if (tokenEntry.Token is AToken)
                {
                    continue;
                }

                XToken xToken = tokenEntry.Token as XToken;
                if (xToken == null)
                {
                    relevantTokens.Add(tokenEntry);
                    continue;
                }

                if (!signedOffXTokens.Contains(xToken))
                {
                    relevantTokens.Add(tokenEntry);
                }
                else
                {
                    unprocessableMailslotData.Add(new TokenEntry(new DefectToken(tokenEntry.Token, "XToken cannot be processed due to duplicate ordernumber."), tokenEntry.Data, false));
                }
            }

            // Reverses the caller's list in place so the second pass walks A tokens from newest to
            // oldest; entryList stays reversed after this method returns.
            entryList.Reverse();
            foreach (TokenEntry tokenEntry in entryList)
            {
                if (tokenEntry.Token is AToken)
                {
                    AToken aToken = ((AToken)tokenEntry.Token);
                    IPatientModel currentMediaPatientModel = _processingContext.Patient.TryGetPatientModel(aToken.IdData);
                    if (currentMediaPatientModel == null)
                    {
                        DefectToken defectToken = new DefectToken(tokenEntry.Token, "AToken could not be processed because patient does not exist");
                        unprocessableMailslotData.Add(new TokenEntry(defectToken, tokenEntry.Data, false));
                        continue;
                    }

                    if (ChangeValidation.CombinationOfChangesIsAllowed(currentMediaPatientModel.ToPatientInfo(), tokenEntry.Token.IdData.ToPatientInfo(), false) == false)
                    {
                        DefectToken defectToken = new DefectToken(tokenEntry.Token, "AToken could not be processed because combination of changes is not allowed");
                        unprocessableMailslotData.Add(new TokenEntry(defectToken, tokenEntry.Data, false));
                        continue;
                    }
                    // Unlike the other checks, this failure logs an error and adds the untouched
                    // entry rather than wrapping it in a DefectToken.
                    if (IsATokenWithImageNumber(aToken) && !_processingContext.Patient.DoesImageNumberBelongToPatient(currentMediaPatientModel, aToken.ImageNumber))
                    {
                        _processingContext.Logger.LogError(string.Format("AToken could not be processed because the image number {0} does not belong to the patient with guid='{1}'.", aToken.ImageNumber, currentMediaPatientModel.Guid));
                        unprocessableMailslotData.Add(tokenEntry);
                        continue;
                    }
                    // An A token without an image number is taken only if no image-numbered A has
                    // been taken yet, and it ends the scan. Once lastATokenWithImageNo is set,
                    // such tokens match none of the three checks and are passed over.
                    if (!IsATokenWithImageNumber(aToken) && lastATokenWithImageNo == null)
                    {
                        // Add A-tokens without image number since they correspond to the last overall X
                        // (after all currently unprocessable X-tokens on the world has been removed)
                        relevantTokens.Add(tokenEntry);
                        return relevantTokens;
                    }

                    // Collects the run of image-numbered A tokens that belong to the same patient
                    // as the newest one. Example, oldest to newest: A1 (image 5, patient P), A2
                    // (image 6, P), A3 (image 7, Q). After the reversal A3 is taken because
                    // nothing is recorded yet; A2's patient differs from A3's, so the scan returns
                    // with only A3.
                    if (IsATokenWithImageNumber(aToken) && TokensAreCorresponding(aToken, lastATokenWithImageNo))
                    {
                        relevantTokens.Add(tokenEntry);
                        lastATokenWithImageNo = aToken;
                    }

                    // A token that was just taken is compared here with itself, which matches
                    // unless the guid lookup throws. So this exit normally fires at the first
                    // image-numbered A of another patient.
                    if (IsATokenWithImageNumber(aToken) && !TokensAreCorresponding(aToken, lastATokenWithImageNo))
                    {
                        return relevantTokens;
                    }
                }
            }

            // Result order: non-A tokens as they came in, then the chosen A tokens newest first.
            return relevantTokens;
        }

        private static IEnumerable<XToken> GetXTokensToSkipDueToSameOrderNum(IEnumerable<XToken> xTokens)
        {
            // Numbers each X token by position, groups the tokens by parsed order number and keeps
            // all but the first of each group. Order numbers 7, 9, 7 yield only the third token,
            // and "007" and "7" count as the same order. long.Parse throws on non-numeric text.
            return xTokens.Select((x, i) => new { Idx = i, OrderNum = long.Parse(x.OrderNumber), Token = x })
                          .GroupBy(x => x.OrderNum)
                          .SelectMany(g => g.OrderBy(o => o.Idx).Skip(1).Select(x => x.Token));
        }

        /// <summary>
        /// Will select a set of order related tokens to use
        /// for generation of a study at AcceptOrder-time. The selected set must
        /// have exactly ONE order included
        /// 
        /// The selected X tokens will be marked as "autoaccept" if the 
        /// property Autoaccept is true.
        /// </summary>
        /// <param name="entryList">The entries to consider</param>
        /// <param name="remainingMailslotData"> </param>
        /// <param name="acceptOrdersAfterPatientLogin"></param>
        /// <param name="ordersCanBeAcceptedHere"></param>
        /// <returns></returns>
        private List<TokenEntry> AnalyzeXTokens(List<TokenEntry> entryList, List<TokenEntry> remainingMailslotData, bool acceptOrdersAfterPatientLogin, bool ordersCanBeAcceptedHere)
        {
            if (ordersCanBeAcceptedHere == false)
            {
                // Walks backwards so RemoveAt does not shift entries that have not been visited
                // yet; the moved X tokens land in remainingMailslotData newest first.
                for (int index = entryList.Count - 1; index >= 0; index--)
                {
                    if (entryList[index].Token is XToken)
                    {
                        remainingMailslotData.Add(entryList[index]);
                        entryList.RemoveAt(index);
                    }
                }
            }

            List<TokenEntry> ourXTokens = new List<TokenEntry>();
            int xCount = entryList.Count(entry => entry.Token is XToken);
            if (xCount == 0)
            {
                return ourXTokens;
            }
            
            // With several X tokens none is auto-accepted and all of them are returned, so the
            // caller skips the single-token path.
            if (xCount > 1)
            {
                foreach (TokenEntry tokenEntry in entryList)
                {
                    if (tokenEntry.Token is XToken)
                    {
                        ((XToken)tokenEntry.Token).IsAutoAccept = false;
                        ourXTokens.Add(tokenEntry);
                    }
                }

                return ourXTokens;
            }

            TokenEntry lastA = null;
            // Exactly one X token remains at this point. It is auto-accepted when the newest A
            // token before it in the list belongs to the same patient.
            foreach (TokenEntry tokenEntry in entryList)
            {
                if (tokenEntry.Token is AToken)
                {
                    lastA = tokenEntry;
                }
                if (tokenEntry.Token is XToken && lastA != null && TokensAreCorresponding((XToken)tokenEntry.Token, (AToken)lastA.Token))
                {
                    ((XToken)tokenEntry.Token).IsAutoAccept = true;
                    ourXTokens.Add(tokenEntry);
                    return ourXTokens;
                }
            }

            //last X token with unique patient that could not be corresponsed to an A token
            TokenEntry lastX = null;
            // lastX is only assigned inside this branch, so when acceptOrdersAfterPatientLogin is
            // false the method returns an empty list and the X token is handled by the A path
            // instead. Inside the branch the X is auto-accepted when an A token after it belongs
            // to the same patient.
            if (acceptOrdersAfterPatientLogin)
            {
                foreach (TokenEntry tokenEntry in entryList)
                {
                    if (tokenEntry.Token is XToken)
                    {
                        lastX = tokenEntry;
                    }
                    if (tokenEntry.Token is AToken && lastX != null && TokensAreCorresponding((XToken)lastX.Token, (AToken)tokenEntry.Token))
                    {
                        ((XToken)lastX.Token).IsAutoAccept = true;
                        ourXTokens.Add(lastX);
                        return ourXTokens;
                    }
                }
            }

            // No A token matched: the X token is still returned, and it is auto-accepted only if
            // IsCurrentPatientForAx reports its patient as the current one.
            if (lastX != null)
            {
                ((XToken)lastX.Token).IsAutoAccept = IsCurrentPatient(lastX);
                ourXTokens.Add(lastX);
            }
            return ourXTokens;
        }

        private bool IsATokenWithImageNumber(AToken aToken)
        {
            int parsedVal;
            // Only a positive integer counts; a null, empty, "0", negative or non-numeric image
            // number means the token has no image number.
            return int.TryParse(aToken.ImageNumber, out parsedVal) && parsedVal > 0;
        }

        private bool TokensAreCorresponding(AToken aToken, AToken lastATokenWithImageNo)
        {
            // A null reference means no image-numbered A has been taken yet, so any token
            // corresponds.
            if (lastATokenWithImageNo == null)
            {
                return true;
            }
            // Two tokens correspond when both patient guids resolve and are equal; any exception
            // from the lookup counts as no match.
            try
            {
                Guid aTokenPatientGuid = _processingContext.Patient.GetPatientGuid(aToken.IdData);
                Guid lastATokenPatientGuid = _processingContext.Patient.GetPatientGuid(lastATokenWithImageNo.IdData);

                return aTokenPatientGuid == lastATokenPatientGuid;
            }
            catch (Exception)
            {
                return false; //this is the case when token cannot be inported due to non existing patient
            }
        }


        /// <summary>
        /// Compares the patient guids of an order token and an image token by the same rule,
        /// without the null shortcut; a lookup exception gives false.
        /// </summary>
        private bool TokensAreCorresponding(XToken xToken, AToken aToken)
        {
            try
            {
                Guid xTokenPatientGuid = _processingContext.Patient.GetPatientGuid(xToken.IdData);
                Guid aTokenPatientGuid = _processingContext.Patient.GetPatientGuid(aToken.IdData);
                return xTokenPatientGuid == aTokenPatientGuid;
            }
            catch (Exception)
            {
                return false; //this is the case when token cannot be inported due to non existing patient
            }
        }

        private bool IsCurrentPatient(TokenEntry xTokenEntry)
        {
            XToken xToken = ((XToken)xTokenEntry.Token);
            return _processingContext.Patient.IsCurrentPatientForAx(xToken.IdData);
        }
    }
}
