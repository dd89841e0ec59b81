/*
 * Defines a token class whose values can be read and written by property name through the shared
 * TToken machinery. Each instance gives the base constructor one static list of TokenMapperEntry
 * objects and a small fixed list of integers. The list covers twenty properties, pairing each name
 * with a setter and a getter. Nineteen of those properties sit on members the base hierarchy
 * provides, and one, DoseAreaProduct, is declared here. The table is built once for the type and
 * shared by all instances, and the casts inside its lambdas tie it to this concrete class.
 */
namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    using System.Collections.Generic;
    using System.Linq.Expressions;

    using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
    using Evvovik.Galdedor.SlidaCore.Extensions;
    using Evvovik.Sidexis.SlidaCore.TokenCommon;

    /// <summary>
    /// Declares only DoseAreaProduct as its own state; every other mapped property lives on
    /// inherited members. What TToken does with the names, setters and getters is driven by the
    /// table in _tTokenPropertyMap together with the integer list passed at construction.
    /// </summary>
    public class XrayBookTToken : TToken, IXrayBookToken
    {
        /// <summary>
        /// The static table is used in the constructor initializer even though it is declared
        /// further down. Static field initializers complete before any instance constructor runs,
        /// so the base receives the populated list, never null. Every instance passes the same list
        /// object, while the integer list is created fresh on each construction, holding 13 first
        /// and 12 second. The base call finishes before this constructor's empty body runs.
        /// </summary>
        public XrayBookTToken()
            : base(_tTokenPropertyMap, new List<int>
                                           {
                                               13,
                                               12
                                           })
        { }

        /// <summary>
        /// Plain string with no validation or default, so it stays null until set directly or
        /// through the table's setter. Its entry is the last one in the table, so code that walks
        /// the table in order reaches it after AddressOfReceiver.
        /// </summary>
        public string DoseAreaProduct { get; set; }

        /// <summary>
        /// Each entry holds three lambdas that cast the token t to XrayBookTToken. The first passes
        /// a property-access lambda to SlidaExpression.GetName, so the name comes from a member
        /// expression rather than a string literal. The second assigns v to the property, and the
        /// third reads it back. Giving any lambda a token of another type throws
        /// InvalidCastException. The five IdData entries dereference IdData, so they throw
        /// NullReferenceException when it is null. A new property is mapped only once an entry for
        /// it is added here.
        /// </summary>
        private static readonly List<TokenMapperEntry> _tTokenPropertyMap = new List<TokenMapperEntry>
                                                                                {
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).OrderNumber),
                                                                                                         (t, v) => ((XrayBookTToken)t).OrderNumber = v,
                                                                                                         t => ((XrayBookTToken)t).OrderNumber),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).IdData.LastName),
                                                                                                         (t, v) => ((XrayBookTToken)t).IdData.LastName = v,
                                                                                                         t => ((XrayBookTToken)t).IdData.LastName),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).IdData.FirstName),
                                                                                                         (t, v) => ((XrayBookTToken)t).IdData.FirstName = v,
                                                                                                         t => ((XrayBookTToken)t).IdData.FirstName),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).IdData.DateOfBirth),
                                                                                                         (t, v) => ((XrayBookTToken)t).IdData.DateOfBirth = v,
                                                                                                         t => ((XrayBookTToken)t).IdData.DateOfBirth),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).IdData.ExternalCardId),
                                                                                                         (t, v) => ((XrayBookTToken)t).IdData.ExternalCardId = v,
                                                                                                         t => ((XrayBookTToken)t).IdData.ExternalCardId),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).ImageNumber),
                                                                                                         (t, v) => ((XrayBookTToken)t).ImageNumber = v,
                                                                                                         t => ((XrayBookTToken)t).ImageNumber),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).Sex),
                                                                                                         (t, v) => ((XrayBookTToken)t).Sex = v,
                                                                                                         t => ((XrayBookTToken)t).Sex),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).PregnancyStatement),
                                                                                                         (t, v) => ((XrayBookTToken)t).PregnancyStatement = v,
                                                                                                         t => ((XrayBookTToken)t).PregnancyStatement),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).ImageType),
                                                                                                         (t, v) => ((XrayBookTToken)t).ImageType = v,
                                                                                                         t => ((XrayBookTToken)t).ImageType),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).DateOfImage),
                                                                                                         (t, v) => ((XrayBookTToken)t).DateOfImage = v,
                                                                                                         t => ((XrayBookTToken)t).DateOfImage),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).TimeOfImage),
                                                                                                         (t, v) => ((XrayBookTToken)t).TimeOfImage = v,
                                                                                                         t => ((XrayBookTToken)t).TimeOfImage),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).PersonInCharge),
                                                                                                         (t, v) => ((XrayBookTToken)t).PersonInCharge = v,
                                                                                                         t => ((XrayBookTToken)t).PersonInCharge),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).Reason),
                                                                                                         (t, v) => ((XrayBookTToken)t).Reason = v,
                                                                                                         t => ((XrayBookTToken)t).Reason),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).Diagnosis),
                                                                                                         (t, v) => ((XrayBookTToken)t).Diagnosis = v,
                                                                                                         t => ((XrayBookTToken)t).Diagnosis),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).RadiationDuration),
                                                                                                         (t, v) => ((XrayBookTToken)t).RadiationDuration = v,
                                                                                                         t => ((XrayBookTToken)t).RadiationDuration),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).TubeVoltage),
                                                                                                         (t, v) => ((XrayBookTToken)t).TubeVoltage = v,
                                                                                                         t => ((XrayBookTToken)t).TubeVoltage),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).TubeCurrent),
                                                                                                         (t, v) => ((XrayBookTToken)t).TubeCurrent = v,
                                                                                                         t => ((XrayBookTToken)t).TubeCurrent),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).AddressOfSender),
                                                                                                         (t, v) => ((XrayBookTToken)t).AddressOfSender = v,
                                                                                                         t => ((XrayBookTToken)t).AddressOfSender),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).AddressOfReceiver),
                                                                                                         (t, v) => ((XrayBookTToken)t).AddressOfReceiver = v,
                                                                                                         t => ((XrayBookTToken)t).AddressOfReceiver),
                                                                                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XrayBookTToken)t).DoseAreaProduct),
                                                                                                         (t, v) => ((XrayBookTToken)t).DoseAreaProduct = v,
                                                                                                         t => ((XrayBookTToken)t).DoseAreaProduct)
                                                                                };
    }
}
