/*
 * Web API endpoint under v5/indication that returns indication snippet texts for a requested
 * culture. It resolves the culture and builds a localized snippet repository for it. It then turns
 * each of the repository's template lists into a separately ordered array: common, Ceph, 3D
 * volume, intraoral and Pan.
 */
using VelnoLin.Fundamentals.Authentication;
using Evvovik.Api.AppServices.V5.Types.Indication;
using Evvovik.Api.AppServicesTools;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Evvovik.Api.AppServices.V5.Indication
{
    [RoutePrefix("v5/indication")]
    [SidexisLinkAuthenticator]
    [RequireHttps]
    internal class V5IndicationController : ApiController
    {
        private readonly ISnippetRepositoryFactory _snippetRepositoryFactory;

        public V5IndicationController(ISnippetRepositoryFactory snippetRepositoryFactory)
        {
            _snippetRepositoryFactory = snippetRepositoryFactory;
        }

        /// <summary>
        /// Get a lists of all indication snippets for indication dialog. A list for each supported media type is returned.
        /// </summary>
        /// <param name="resourceCulture">ISO language code which shall be requested as indication snippet. If none was given locale of client thread is used or the default culture of indication snippets repository if there is also no such language available.</param>
        /// <returns>Lists of indication snippet texts.</returns>
        [HttpGet]
        [Route("snippet")]
        [ActionName("Get")]
        public SnippetsCollection Get(string resourceCulture = null)
        {
            var cultureInfo = this.GetCurrentCulture(resourceCulture);
            // A new localized repository is created for every request, so no culture state is
            // shared between calls.
            var snippetsRepository = _snippetRepositoryFactory.CreateLocalizedRepo(cultureInfo);

            return new SnippetsCollection
            {
                CommonSnippets = ToApiSnippets(snippetsRepository.TextTemplates),
                CephSnippets = ToApiSnippets(snippetsRepository.TextTemplatesForCeph),
                VolumeSnippets = ToApiSnippets(snippetsRepository.TextTemplatesFor3D),
                IntraoralSnippets = ToApiSnippets(snippetsRepository.TextTemplatesForIntraoral),
                PanSnippets = ToApiSnippets(snippetsRepository.TextTemplatesForPan)
            };
        }

        private static LocalizedSnippetText[] ToApiSnippets(IEnumerable<IndicationText> indicationTexts)
        {
            // Snippets are sorted by Index ascending, so indices 3, 1, 2 come out as 1, 2, 3.
            // OrderBy is stable, so equal indices keep their repository order. A null list throws
            // ArgumentNullException.
            return indicationTexts.OrderBy(indicationText => indicationText.Index).Select(indicationText => indicationText.ToApiType()).ToArray();
        }
    }
}
