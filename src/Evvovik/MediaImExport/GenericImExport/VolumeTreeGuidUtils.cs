/*
 * Finds the related models in the tree of one imported volume. The volume's record gives its root,
 * all models sharing that root are loaded once, and each wanted guid is picked from them by
 * descriptor logical name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;

namespace Evvovik.MediaImExport.GenericImExport
{
    public static class VolumeTreeGuidUtils
    {
        public static VolumeTreeGuids GetVolumeTreeGuids(ImportDataSource importDataSource, Guid volumeGuid)
        {
            var volume = importDataSource.TryGetMbmImExport(volumeGuid);
            if(volume == null)
            {
                // An unknown volume guid yields null rather than an empty result.
                return null;
            }
            var treeModels = importDataSource.TryGetMbmByRoot(volume.Root).ToList();

            return new VolumeTreeGuids
            {
                RootScanGuid = TryGetGuid(treeModels, "Scan"),
                VolumeScanGuid = TryGetGuid(treeModels, "XRay3D.Scan"),
                VolumeGuid = TryGetVolumeGuid(treeModels) ?? volumeGuid,
                FsScanGuid = TryGetGuid(treeModels, "FS.Scan"),
                SurfaceGuid = TryGetGuid(treeModels, "FS.Surface"),
                MeshGuid = TryGetGuid(treeModels, "FS.Mesh"),
                TextureSequenceGuid = TryGetGuid(treeModels, "FS.TextureSequence")
            };
        }

        private static Guid? TryGetGuid(IEnumerable<MediaBaseModelImExport> treeModels, string descriptorName)
        {
            // Null when no model has the descriptor; throws when two do.
            var mbm = treeModels.SingleOrDefault(it => it.DescriptorLogicalName == descriptorName);
            return mbm?.Guid;
        }

        /// <summary>
        /// The volume is taken to be the only child of the XRay3D.Scan model. With zero or two
        /// children, for example, null is returned and the caller falls back to the given volume
        /// guid.
        /// </summary>
        private static Guid? TryGetVolumeGuid(List<MediaBaseModelImExport> treeModels)
        {
            var scan = treeModels.SingleOrDefault(it => it.DescriptorLogicalName == "XRay3D.Scan");
            if (scan == null)
            {
                return null;
            }

            MediaBaseModelImExport[] modelImExports = treeModels.Where(it => it.Parent == scan.Guid).ToArray();
            if(modelImExports.Length != 1)
            {
                return null;
            }
            return modelImExports.Single().Guid;
        }
    }
}
