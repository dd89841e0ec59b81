/*
 * Answers two lookups against stored media by building query lists of field/value entries and
 * passing them to `_mediaBaseDataService`. One checks whether a patient has any medium with a
 * given descriptor logical name; the other finds the source-category scan of an order and loads it
 * as an `IScanModel`.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.MediaManagement
{
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        #region methods

        public async Task<bool> DoesModelExistFromDescriptorLogicalName(IPatientModel patientModel, string descriptorLogicalName, CancellationToken cancellationToken)
        {
            // Both arguments are checked before any query is built, so bad input fails here rather
            // than in the data service.
            Assertion.NotNull(patientModel, nameof(patientModel));
            Assertion.NotNullOrWhiteSpace(descriptorLogicalName, nameof(descriptorLogicalName));

            var queryList = new AndQueryList();
            queryList.AddQueryEntry("PatientKey", patientModel.Key, QueryOperator.Eq);
            queryList.AddQueryEntry("Descriptor.LogicalName", descriptorLogicalName, QueryOperator.Eq);

            // Only existence is asked for, so no media model is loaded.
            return await _mediaBaseDataService.DoesMediumExistAsync(queryList, cancellationToken).ConfigureAwait(false);
        }

        public async Task<IScanModel> GetScanOfQuestionnaireModel(int orderId, CancellationToken cancellationToken)
        {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("OrderId", orderId);
            queryList.AddQueryEntry("Descriptor.Category", MediaCategory.Source, QueryOperator.Eq);

            var idList = await _mediaBaseDataService.GetIdsAsync(queryList, cancellationToken).ConfigureAwait(false);

            // An order with no source medium yields null rather than an exception.
            if (!idList.Any()) return null;

            // `Single` throws `InvalidOperationException` when the order has more than one
            // matching id.
            var singleId = idList.Single();

            // The id is resolved to a model synchronously after the asynchronous id lookup.
            return GetMediaModel<IScanModel>(singleId);
        }

        #endregion
    }
}
