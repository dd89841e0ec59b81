/*
 * Declares two contracts for turning import infos into business models: one returns single
 * patient, order, finding, doctor and descriptor models, and the other imports whole groups of
 * chunks, orders, findings and extension media.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Business.Import {
    /// <summary>
    /// GetOrCreate methods take only the import info, while the Create methods also take the media
    /// base model that the new order or finding belongs to.
    /// </summary>
    public interface IModelImportFactories {
        IPatientModel GetOrCreatePatient(PatientImportInfo patientInfo);
        IOrderModel CreateOrderModel(OrderImportInfo currentOrder, IMediaBaseModel mediaBaseModel);
        IFindingModel CreateFindingModel(FindingImportInfo findingImportInfo, IMediaBaseModel associatedMediaBaseModel);
        IUserModel GetOrCreateDoctor(UserImportInfo userImportInfo);
        IMediaBaseDescriptorModel GetOrCreateDesciptor(MediaDescriptorImportInfo descriptorImportInfo);
    }

    /// <summary>
    /// Orders, findings and extension media are matched to media base models that were already
    /// imported, through a map keyed by their old Guid; chunks arrive as named byte arrays together
    /// with a Guid-to-Guid map.
    /// </summary>
    public interface ISafeModelImporters {
        void ImportChunksSafe(IDictionary<string, byte[]> relevantChunks, IDictionary<Guid, Guid> guidReplacementMap);
        void ImportOrdersSafe(IEnumerable<OrderImportInfo> orderImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);
        void ImportFindingsSafe(IEnumerable<FindingImportInfo> findingImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);
        void ImportExtensionMediaSafe(IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);
    }
}
