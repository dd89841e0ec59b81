/*
 * Maps business models to the flat import/export DTOs that GenericExporter serializes. Each ToGenx
 * overload copies one model kind and replaces referenced objects with their Guids or logical
 * names. The overloads are used as Select method groups, one for each list in GenericImExportData.
 */
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.MediaImExport.GenericImExport
{
    internal static class ExportMappings
    {
        internal static MediaBaseModelImExport ToGenx(IMediaBaseModel mediaBaseModel)
        {
            return new MediaBaseModelImExport
            {
                Guid = mediaBaseModel.Guid,
                Root = mediaBaseModel.RootNode.Guid,
                Parent = mediaBaseModel.ParentNode?.Guid,
                DescriptorLogicalName = mediaBaseModel.MediaDescriptor.LogicalName,
                IsInitial = mediaBaseModel.IsInitial,
                AnatomicRegions = mediaBaseModel.ClassicRegions.ToList(),
            };
        }

        internal static MediaDescriptorImExport ToGenx(IMediaBaseDescriptorModel descriptor)
        {
            // Each localization of the descriptor becomes one entry through the
            // MediaDescriptorLocalization overload.
            var localizations = descriptor.DescriptorLocalizations.Values.Select(ToGenx).ToList();
            // DefaultAnatomicRegions is always exported as an empty string, and no descriptor
            // regions are read here.
            var anatomicRegions = string.Empty;
            return new MediaDescriptorImExport
            {
                Category = descriptor.Category,
                ClassicTakeType = descriptor.ClassicTakeType,
                Classification = descriptor.Classification,
                IsDisplayable = descriptor.IsDisplayable,
                IsXRay = descriptor.IsXRay,
                LogicalName = descriptor.LogicalName,
                DefaultAnatomicRegions = anatomicRegions,
                DescriptorLocalizations = localizations,
            };
        }

        internal static ExtensionMediaBaseModelImExport ToGenx(IExtensionMediaModel extensionModel)
        {
            // The cast throws InvalidCastException for an extension model that does not implement
            // IMediaBaseModelInternal. The fields come from its MediaBase rather than from the
            // public interface.
            var dto = ((IMediaBaseModelInternal)extensionModel).MediaBase;
            return new ExtensionMediaBaseModelImExport
            {
                Guid = dto.Guid,
                Root = dto.RootNode,
                Parent = dto.Parent,
                DescriptorLogicalName = dto.Descriptor.LogicalName,
                Name = dto.Name,
                CreationTimeStamp = dto.CreationTimeStamp,
                FilePath = dto.FilePath,
                PreviewFilePath = dto.PreviewFilePath,
                FileType = dto.FileType
            };
        }

        internal static MediaDescriptorLocalizationImExport ToGenx(MediaDescriptorLocalization localization)
        {
            return new MediaDescriptorLocalizationImExport
            {
                CultureCode = localization.Culture.Name,
                ShortName = localization.ShortName,
                VerboseName = localization.VerboseName
            };
        }

        /// <summary>
        /// AssociatedMediaBaseModel is dereferenced here, so a finding without it throws
        /// NullReferenceException; a finding without ResponsibleDoctor exports an empty doctor Guid.
        /// </summary>
        internal static FindingImExport ToGenx(IFindingModel findingModel)
        {
            return new FindingImExport
            {
                AssociatedMedia = findingModel.AssociatedMediaBaseModel.Guid,
                ResponsibleDoctor = findingModel.ResponsibleDoctor?.Guid ?? default,
                CreationTimeStamp = findingModel.CreationTimeStamp,
                AnatomicRegions = findingModel.ClassicRegions.Serialize(),
                Description = findingModel.Description,
            };
        }

        internal static UserImExport ToGenx(IUserModel userModel)
        {
            // Only identity and name fields are copied.
            return new UserImExport
            {
                Guid = userModel.Guid,
                Degree = userModel.Degree,
                LastName = userModel.LastName,
                FirstName = userModel.FirstName
            };
        }
    }
}
