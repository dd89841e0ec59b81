using System;
using VelnoLin.Tools.Extensions.RuleEvaluation;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Provides a method to create a special report builder instance if certain conditions are met by the object which
    /// should be printed.
    /// </summary>
    public interface IReportBuilderRule : IRule<Type>
    {
        /// <summary>
        /// Creates an special instance of an report builder that knows how to build a report based on
        /// the given print object.
        /// </summary>
        /// <param name="printObject">The object to print.</param>
        /// <returns>The concret instance (contextual instance) of the report builder.</returns>
        IReportBuilder CreateBuilder(object printObject);
    }
}
