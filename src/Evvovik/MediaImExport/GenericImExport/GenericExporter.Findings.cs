using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.MediaImExport.GenericImExport
{
    public partial class GenericExporter
    {
        /// <summary>
        /// The findings of the exported media, each once.
        /// </summary>
        private IReadOnlyCollection<IFindingModel> CollectRelevantFindings(IReadOnlyCollection<IMediaBaseModel> mediaBaseModels)
        {
            return mediaBaseModels.SelectMany(_findingManager.GetFindingsOfMedia).Distinct().ToList();
        }
    }
}
