/*
 * Serves GET v3/indication/snippet. It resolves a culture from the optional resourceCulture
 * argument and builds a localized snippet repository for that culture. It then returns five
 * snippet arrays (common, ceph, volume, intraoral and pan), each sorted by Index and reduced to
 * short texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Evvovik.Api.AppServices.V3.Types.Indication;
using Evvovik.Api.AppServicesTools;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Api.AppServices.V3.Indication
{
    [RoutePrefix("v3/indication")]
    internal class V3IndicationController : ApiController
    {
        private readonly ISnippetRepositoryFactory _snippetRepositoryFactory;

        public V3IndicationController(ISnippetRepositoryFactory snippetRepositoryFactory)
        {
            _snippetRepositoryFactory = snippetRepositoryFactory;
        }

        [HttpGet, Route("snippet"), ActionName("Get")]
        public SnippetsCollection Get(string resourceCulture = null)
        {
            var cultureToUse = this.GetCurrentCulture(resourceCulture);
            var repo = _snippetRepositoryFactory.CreateLocalizedRepo(cultureToUse);
            // VolumeSnippets is filled from the repository's 3D templates. The other four arrays
            // come from the templates of the same name.
            var apiType = new SnippetsCollection
            {
                CommonSnippets = ToApiSnippets(repo.TextTemplates),
                CephSnippets = ToApiSnippets(repo.TextTemplatesForCeph),
                VolumeSnippets = ToApiSnippets(repo.TextTemplatesFor3D),
                IntraoralSnippets = ToApiSnippets(repo.TextTemplatesForIntraoral),
                PanSnippets = ToApiSnippets(repo.TextTemplatesForPan)
            };
            return apiType;
        }

        private static LocalizedSnippetText[] ToApiSnippets(IEnumerable<IndicationText> indicationTexts)
        {
            // Sorting before mapping fixes the order clients see. OrderBy is stable, so texts with
            // equal Index keep their repository order.
            return indicationTexts.OrderBy(it => it.Index).Select(it => it.ToApiType()).ToArray();
        }
    }
}
