/*
 * Central media access contract covering existence checks, patient media queries, lookup by order
 * id, tree loading, attaching extension media, cache control, moving media between patients and
 * anatomic region notifications. Several queries come both as Task-returning async methods with an
 * optional CancellationToken and as synchronous twins. Models are returned through generic methods
 * constrained to classes implementing IMediaBaseModel. A medium is identified either by an integer
 * id or by a Guid, and it is matched within a patient by an import hash.
 */
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Types;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IMediaManager
    {
        // New Api
        Task<bool> DoesMediumExistAsync(int mediaId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Guid form of the existence check; the integer form above takes the numeric media id.
        /// </summary>
        Task<bool> DoesMediumExistAsync(System.Guid mediaGuid, CancellationToken cancellationToken = default);

        /// <summary>
        /// Matches the patient's media against an import hash, the same key that
        /// FindMediaModelForPatientByHash takes.
        /// </summary>
        Task<bool> PatientHasMediaAsync(IPatientModel patientModel, 
                                        string importHash, 
                                        CancellationToken cancellationToken = default);

        /// <summary>
        /// Matches by descriptor logical name, the same kind of key that CreateMediaModel takes.
        /// </summary>
        Task<bool> PatientHasMediaOfTypeAsync(IPatientModel patientModel,
                                              string descriptorLogicalName,
                                              CancellationToken cancellationToken = default);

        /// <summary>
        /// Async twin of TryGetMediaByOrderId below, which is marked Pure.
        /// </summary>
        Task<IScanModel> TryGetMediaByOrderIdAsync(int orderId, CancellationToken cancellationToken = default);

        IMediaBaseModel LoadTree(IMediaBaseModel mediaBaseModel);

        void Attach(IExtensionMediaModel child, IMediaBaseModel target);

        bool PatientHasMedia(IPatientModel patientModel, string importHash);

        bool PatientHasMediaOfType(IPatientModel patientModel, string descriptorLogicalName);

        bool DoesMediumExist(int mediaId);

        bool DoesMediumExist(System.Guid guid);

        [Pure]
        IScanModel TryGetMediaByOrderId(int orderId);

        [Pure]
        bool IsScanModelAvailableForOrderId(int orderId);

        /// <summary>
        /// Maps integer media keys to Guids, bridging the two kinds of identifier.
        /// </summary>
        [Pure]
        IList<System.Guid> GetGuidsByKeys(IEnumerable<int> mediaKeys);

        // Get media model that may or may not be cached
        // The resulting media model will be "Fat"
        TMediaModelType GetMediaModel<TMediaModelType>(System.Guid mediaGuid)
            where TMediaModelType : class, IMediaBaseModel;

        // Get media model that may or may not be cached
        // The resulting media model will be "Fat"
        TMediaModelType GetMediaModel<TMediaModelType>(int mediaId)
            where TMediaModelType : class, IMediaBaseModel;

        // Find media model or null.
        // Null is not a user error thus should be tested for and handled elsewhere
        TMediaModelType FindMediaModelForPatientByHash<TMediaModelType>(IPatientModel patientModel, string importHash)
            where TMediaModelType : class, IMediaBaseModel;

        // Explicitly managed Cache
        void InvalidateCache(MediaBase.MediaSummaryExtensions.Hierarchical.IRootTreeNode<IMediaSummary> rootNode);

        /// <summary>
        /// Guid-based invalidation; the overload above takes a root tree node of media summaries
        /// instead.
        /// </summary>
        void InvalidateCache(IEnumerable<System.Guid> guids);

        /// <summary>
        /// The optional list of roots defaults to null, and the result is reported as a bool.
        /// </summary>
        bool MoveMedia(IMediaBaseModelRoot mediaToMove, 
                              IPatientModel patient, 
                              IList<IMediaBaseModelRoot> mediaBaseModelRoots = null);
        
        /// <summary>
        /// Returns roots of the same element type as MoveMedia's optional list argument.
        /// </summary>
        IList<IMediaBaseModelRoot> GetAllRelevantViewsetRoots(IMediaBaseModelRoot media);

        TMediaModelType CreateMediaModel<TMediaModelType>([NotNull] string descriptorLogicalName)
            where TMediaModelType : class, IMediaBaseModel;

        /// <summary>
        /// Tests a list of media Guids against a single patient Guid.
        /// </summary>
        bool DoesPatientBelongToMediaList(IList<System.Guid> mediaGuidList, System.Guid patientGuid);

        /// <summary>
        /// The patient Guid is nullable, while the media Guid is required.
        /// </summary>
        void SendAnatomicRegionChangedNotification(System.Guid mediaGuid,
                                                   System.Guid? patientGuid,
                                                   ClassicRegionCollection anatomicRegions);

        void OnExternalAnatomicRegionChanged(Events.AnatomicRegionChangedEventArgs anatomicRegionChangedEventArgs);

        /// <summary>
        /// The flag says whether the media were imported on another station, and the list holds the
        /// imported media Guids.
        /// </summary>
        void OnMediaImported_CreateSnapshotIfNecessary(bool mediaWereImportedOnOtherStation,
                                                       IList<System.Guid> importedMediaGuids);

        /// <summary>
        /// onlyUnlocked defaults to false; the caching strategy has matching RemoveAll and
        /// RemoveUnlocked operations.
        /// </summary>
        void ClearCache(bool onlyUnlocked = false);
    }
}
