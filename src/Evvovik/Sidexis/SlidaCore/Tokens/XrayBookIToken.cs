using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <summary>
    /// Implementation of IToken for x-ray books.
    /// </summary>
    public class XrayBookIToken : IToken, IXrayBookToken
    {
        /// <summary>
        /// Default constructor for the x-ray book i-token.
        /// </summary>
        public XrayBookIToken()
            : base(_iTokenPropertyMap, new List<int> { 10, 9 }) // X-Ray Book Sidexis contains the actionPacks "0090" (IOpa ExtraOral) and "0100" (ICct Cone Beam)
        {
        }

        /// <summary>
        /// The dose area product.
        /// </summary>
        public string DoseAreaProduct { get; set; }

        /// <summary>
        /// Property mapping for the x-ray book i-token properties;
        /// Represents the property infos as (SlidaExpression/Setter/Getter).
        /// </summary>
        private static readonly List<TokenMapperEntry> _iTokenPropertyMap =
            new List<TokenMapperEntry>()
            {
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).IdData.LastName),
                    (_, v) => ((IToken)_).IdData.LastName = v,
                    _ => ((IToken)_).IdData.LastName),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).IdData.FirstName),
                    (_, v) => ((IToken)_).IdData.FirstName = v,
                    _ => ((IToken)_).IdData.FirstName),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).IdData.DateOfBirth),
                    (_, v) => ((IToken)_).IdData.DateOfBirth = v,
                    _ => ((IToken)_).IdData.DateOfBirth),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).IdData.ExternalCardId),
                    (_, v) => ((IToken)_).IdData.ExternalCardId = v,
                    _ => ((IToken)_).IdData.ExternalCardId),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).ImageNumber),
                    (_, v) => ((IToken)_).ImageNumber = v,
                    _ => ((IToken)_).ImageNumber),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).ImageType),
                    (_, v) => ((IToken)_).ImageType = v,
                    _ => ((IToken)_).ImageType),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).DateOfImage),
                    (_, v) => ((IToken)_).DateOfImage = v,
                    _ => ((IToken)_).DateOfImage),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).TimeOfImage),
                    (_, v) => ((IToken)_).TimeOfImage = v,
                    _ => ((IToken)_).TimeOfImage),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).PersonInCharge),
                    (_, v) => ((IToken)_).PersonInCharge = v,
                    _ => ((IToken)_).PersonInCharge),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).Reason),
                    (_, v) => ((IToken)_).Reason = v,
                    _ => ((IToken)_).Reason),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).Diagnosis),
                    (_, v) => ((IToken)_).Diagnosis = v,
                    _ => ((IToken)_).Diagnosis),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).RadiationDuration),
                    (_, v) => ((IToken)_).RadiationDuration = v,
                    _ => ((IToken)_).RadiationDuration),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).TubeVoltage),
                    (_, v) => ((IToken)_).TubeVoltage = v,
                    _ => ((IToken)_).TubeVoltage),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).TubeCurrent),
                    (_, v) => ((IToken)_).TubeCurrent = v,
                    _ => ((IToken)_).TubeCurrent),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).AddressOfSender),
                    (_, v) => ((IToken)_).AddressOfSender = v,
                    _ => ((IToken)_).AddressOfSender),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((IToken)_).AddressOfReceiver),
                    (_, v) => ((IToken)_).AddressOfReceiver = v,
                    _ => ((IToken)_).AddressOfReceiver),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((XrayBookIToken)_).DoseAreaProduct),
                    (_, v) => ((XrayBookIToken)_).DoseAreaProduct = v,
                    _ => ((XrayBookIToken)_).DoseAreaProduct),
            };
    }
}
