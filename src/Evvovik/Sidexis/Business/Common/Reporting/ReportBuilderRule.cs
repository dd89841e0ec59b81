/*
 * Matches input types against TContext and, for a match, invokes the factory and assigns the print
 * object as the builder's context.
 */
using System;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    public class ReportBuilderRule<TContext, TBuilder> : IReportBuilderRule
        where TBuilder : IReportBuilderInternal<TContext>
    {
        protected readonly Func<TBuilder> _reportBuilderFactory;

        public ReportBuilderRule(Func<TBuilder> reportBuilderFactory)
        {
            _reportBuilderFactory = reportBuilderFactory;
        }

        public bool IsMatching(Type inputToMatch)
        {
            // True for TContext itself and any derived or implementing type, such as a subclass of
            // TContext.
            return typeof (TContext).IsAssignableFrom(inputToMatch);
        }

        public IReportBuilder CreateBuilder(object printObject)
        {
            var builder = _reportBuilderFactory.Invoke();
            // The cast throws if printObject is not a TContext, so call IsMatching on its type
            // first.
            builder.Context = (TContext)printObject;

            return builder;
        }
    }
}
