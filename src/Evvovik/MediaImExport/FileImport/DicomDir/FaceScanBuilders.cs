/*
 * Builds a face-scan media tree of scan, surface, mesh and texture, where the mesh and texture
 * come from the private raw data of DICOM files found through the series paths. BuildFaceScan
 * creates the nodes top-down and attaches each one to its parent. The mesh and texture are decoded
 * by BuildMesh and BuildTexture, which both read through LoadBlob. When an import data source is
 * given, findings, extension media, data chunks and surface anatomic regions stored for the new
 * node Guids are collected and returned with the tree in a MediaLoadResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.GenericImExport;
using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

namespace Evvovik.MediaImExport.FileImport.DicomDir {
    public class FaceScanBuilders
    {
        public static MediaLoadResult BuildFaceScan(IMediaFactory mediaFactory, INewMediaBaseModel parent, IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder, string meshGuid, string textureGuid, VolumeTreeGuids treeGuids, ImportDataSource importDataSource) {
            var faceScan = mediaFactory.CreateMediaModel<IScanModel>("FS.Scan");
            var faceScanInternal = (IMediaBaseModelInternal) faceScan;
            // Each node takes its Guid from treeGuids when one is present, so a re-import keeps
            // the same identities, and gets a fresh Guid when it is absent.
            faceScanInternal.Guid = treeGuids.FsScanGuid ?? Guid.NewGuid();

            parent.AddChild(faceScan);

            var surface = mediaFactory.CreateMediaModel<ISurfaceModel>("FS.Surface");
            var surfaceInternal = (IMediaBaseModelInternal) surface;
            surfaceInternal.Guid = treeGuids.SurfaceGuid ?? Guid.NewGuid();
            faceScan.AddChild(surface);

            // The mesh is read with the identity matrix, so its vertices are passed on without any
            // transformation.
            var mesh = BuildMesh(mediaFactory, Matrix3D.Identity, meshGuid, seriesPathsHolder, treeGuids.MeshGuid ?? Guid.NewGuid());
            surface.AddChild(mesh);
            
            var texture = BuildTexture(mediaFactory, textureGuid, seriesPathsHolder, treeGuids.TextureSequenceGuid ?? Guid.NewGuid());
            surface.AddChild(texture);
            
            IReadOnlyCollection<FindingImportInfo> findingImportInfos = null;
            IReadOnlyCollection<ExtensionMediaImportInfo> extensionMediaImportInfos = null;
            Dictionary<string, byte[]> chunkDictionary = null;

            //Impex schaffen
            if (importDataSource != null) {
                // This local iterator runs again on every call and always yields the same four
                // Guids in the same order, so each query below can start over from it.
                IEnumerable<Guid> IterateGuids() {
                    yield return faceScan.Guid;
                    yield return surface.Guid;
                    yield return mesh.Guid;
                    yield return texture.Guid;
                }

                // SelectMany merges the per-node results into one flat list. Nodes that have no
                // findings add nothing to it.
                findingImportInfos = IterateGuids().SelectMany(importDataSource.GetFindingImportInfos).ToList();
                extensionMediaImportInfos = IterateGuids().SelectMany(importDataSource.GetExtensionMediaInfosForParent).ToList();
                // Chunks are looked up for the four tree nodes and also for every extension media
                // found above, so this has to run after that list exists. A chunk key that two
                // sources give is taken once.
                chunkDictionary = IterateGuids().Concat(extensionMediaImportInfos.Select(it => it.Guid)).SelectMany(importDataSource.GetChunksForGuid).GroupBy(kvp => kvp.Key).ToDictionary(group => group.Key, group => group.First().Value);

                // Anatomic regions are only taken from the surface's stored import data and are
                // appended to any regions the surface already holds.
                var sfImpex = importDataSource.TryGetMbmImExport(surface.Guid);
                if (sfImpex != null && sfImpex.AnatomicRegions != null) {
                    surface.ClassicRegions.AddRange(sfImpex.AnatomicRegions);
                }
            }

            // Without an import data source, the three import collections stay null instead of
            // empty.
            return new MediaLoadResult(faceScan, null, findingImportInfos, extensionMediaImportInfos, chunkDictionary);
        }

        private static ITextureSequenceModel BuildTexture(IMediaFactory mediaFactory, string textureGuid, SeriesPathsHolder mediaDirectory, Guid guid) {
            using (var muStream = new MemoryStream(LoadBlob(mediaDirectory, textureGuid)))
            using (var freeImage = new FreeImageBitmap(muStream)) {
                // The bitmap is turned to top-left orientation before its pixels are read, so the
                // raster rows come out in one fixed order whatever orientation the file stored.
                FreeImageWriter.SetImageOrientationToTopLeft(freeImage, FreeImageReader.GetOrientation(freeImage));
                var rez = FreeImageReader.LoadRasterImageDataAndHeader(freeImage);
                var texture = new Texture {
                    Pixel = rez.Item1,
                    BitsPerPixel = rez.Item2.Format.BitsPerPixel,
                    ColorFormat = rez.Item2.Format.ToPixelColorFormat(),
                    Width = rez.Item2.PixelWidth,
                    Height = rez.Item2.PixelHeight,
                    Orientation = TextureOrientation.AscUDescV
                };

                var textureImport = mediaFactory.CreateMediaModel<ITextureSequenceModel>("FS.TextureSequence");
                ((IMediaBaseModelInternal) textureImport).Guid = guid;
                // The texture's Guid is set before Import, so the model has its final identity
                // when the texture data arrives.
                textureImport.Import(texture);

                return textureImport;
            }
        }

        private static IMeshModel BuildMesh(IMediaFactory mediaFactory, Matrix3D transformation, string meshGuid, SeriesPathsHolder mediaDirectory, Guid guid) {
            var tuple = ObjReader.Load(new MemoryStream(LoadBlob(mediaDirectory, meshGuid)), transformation);

            var meshImp = mediaFactory.CreateMediaModel<IMeshModel>("FS.Mesh");
            ((IMediaBaseModelInternal) meshImp).Guid = guid;
            // The two parts of the tuple returned by ObjReader.Load are passed to Import in the
            // same order.
            meshImp.Import(tuple.Item1, tuple.Item2);
            return meshImp;
        }

        private static byte[] LoadBlob(SeriesPathsHolder seriesPathsHolder, string compositeGUID) {
            // The file path is resolved from the series paths and the composite identifier. If the
            // file is missing, the FileStream throws.
            using (var s = new FileStream(DicomDirTools.GetPath(seriesPathsHolder, compositeGUID), FileMode.Open, FileAccess.Read))
            using (var dicom = new DicomReader(s)) {
                // When the DICOM file has no private raw data, an InvalidDataException is thrown,
                // so callers never receive a null array.
                return dicom.PrivRawDataArray() ?? throw new InvalidDataException();
            }
        }
    }
}
