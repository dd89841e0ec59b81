/*
 * Read-only collections of indication text templates: one general set plus sets for ceph, 3D, pan
 * and intraoral. A factory builds a localized repository for a given culture.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Evvovik.Sidexis.Business.Common.Contracts.Indication
{
    public interface ISnippetRepository
    {
        IReadOnlyCollection<IndicationText> TextTemplates { get; }
        IReadOnlyCollection<IndicationText> TextTemplatesForCeph { get; }
        IReadOnlyCollection<IndicationText> TextTemplatesFor3D { get; }
        IReadOnlyCollection<IndicationText> TextTemplatesForPan { get; }
        IReadOnlyCollection<IndicationText> TextTemplatesForIntraoral { get; }
    }

    public interface ISnippetRepositoryFactory
    {
        ISnippetRepository CreateLocalizedRepo(CultureInfo culture);
    }
}
