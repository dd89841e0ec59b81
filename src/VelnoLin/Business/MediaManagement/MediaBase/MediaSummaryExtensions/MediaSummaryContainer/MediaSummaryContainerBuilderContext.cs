/*
 * Turns a tree of typed media summaries into a flat list of containers that group related media:
 * raster images, volume projections, face scans, CAD/CAM cases, volumes, volumes paired with a
 * face scan, extensions and viewsets. BuildContainer is the single entry point. It creates one
 * ContainerContext from the root, shares it with every container, and runs the scans in a fixed
 * order, each appending to _createdContainers. Later scans consume earlier results: projections go
 * into volumes, surfaces into CAD/CAM cases, and face scans plus volumes into combined containers.
 * An instance builds once; a second call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Model.MediaManagement.Client.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    public class MediaSummaryContainerBuilderContext
    {
        /// <summary>
        /// Collects the containers from every scan in scan order and is itself the value
        /// BuildContainer returns.
        /// </summary>
        private readonly List<IMediaSummaryContainer> _createdContainers;
        /// <summary>
        /// Being non-null marks that BuildContainer has already run, and this one instance is
        /// handed to every container created during the build.
        /// </summary>
        private ContainerContext _context; // Not initialized in ctor, so it is not reused

        public MediaSummaryContainerBuilderContext()
        {
            this._createdContainers = new List<IMediaSummaryContainer>();
        }

        internal IEnumerable<IMediaSummaryContainer> BuildContainer(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            // The single-use guard relies on _context being set before any scan runs, so even a
            // build that threw partway still blocks reuse.
            if (this._context != null)
            {
                throw new Exception($"{nameof(MediaSummaryContainerBuilderContext)} can only be used once.");
            }

            this._context = new ContainerContext(rootTreeNode);

            // Order matters here. Projections must exist before ScanForVolumes attaches them, and
            // surfaces before ScanForCadCamCases filters them. Face scans and volumes must both
            // exist before they are paired.
            ScanForRasterImages(rootTreeNode);
            var projectionContainers = ScanForVolumeProjections(rootTreeNode);
            var facescans = ScanForFacescans(rootTreeNode);
            var surfaceContainerLinks = ScanForCadCamSurfaces(rootTreeNode);
            ScanForCadCamCases(rootTreeNode, surfaceContainerLinks);
            var volumes = this.ScanForVolumes(rootTreeNode, projectionContainers);
            ScanForVolumesWithSurfaces(facescans, volumes);
            ScanForGeneric(rootTreeNode);
            ScanForViewsets(rootTreeNode);
            ScanForCadCamCasesCerec(rootTreeNode);

            return _createdContainers;
        }

        private void ScanForRasterImages(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            // Find yields tuples whose first item is the summary; the whole tree is searched, not
            // just the root's children.
            var rasterImages = rootTreeNode.Find<RasterImageMediaSummary>().ToList();
            // The scan-specific path applies only when the root itself is a scan and has at least
            // one child, all of which are raster images. Any other shape falls through to plain
            // containers without a scan.
            if (rootTreeNode.MediaSummary is ScanMediaSummary scan && rootTreeNode.Children.Any() && rootTreeNode.Children.All(n => n.MediaSummary is RasterImageMediaSummary))
            {
                // Example: three images with exactly one flagged IsInitial gives one original
                // container plus two computed ones pointing back to it.
                var singleInitialRi = TryGetInitialRi(rasterImages);
                if (singleInitialRi != null)
                {
                    var originalContainer = new OriginalRasterImageContainer(scan, singleInitialRi, this._context);
                    
                    // For each raster image that is not the original, create a computed container.
                    var computedRasterImageContainers = rasterImages.Select(n => n.Item1)
                        .Where(n => n != singleInitialRi)
                        .Select(rasterImageMediaSummary => new ComputedRasterImageContainer(scan, rasterImageMediaSummary, originalContainer, this._context)).ToList();
                    
                    // Also store the computed containers within the original image container
                    originalContainer.SetProjections(computedRasterImageContainers);
                    
                    this._createdContainers.Add(originalContainer);
                    this._createdContainers.AddRange(computedRasterImageContainers);
                    // Returning here keeps the fallback below from adding the same images a second
                    // time as plain containers.
                    return;
                }

                // Given this is a Scan with raster image children but no single initial image,
                // we will create an original container for each raster image instead.
                
                var originalRasterImageContainers = rasterImages
                    .Select(n => n.Item1)
                    .Select(rasterImageMediaSummary => new OriginalRasterImageContainer(scan, rasterImageMediaSummary, this._context))
                    .ToList();
                
                this._createdContainers.AddRange(originalRasterImageContainers);
                
                return;
            }
            
            // Raster images under a volume also land here, so they end up both as a
            // RasterImageContainer and as a ProjectionContainer from the next scan.
            this._createdContainers.AddRange(rasterImages.Select(n => new RasterImageContainer(null, n.Item1, this._context)));
        }

        /// <summary>
        /// Searches for at most 1 image within the RawImages that appear initial.
        /// <br/>	
        /// If there are more, we will return null.
        /// </summary>
        private static RasterImageMediaSummary? TryGetInitialRi(
            IReadOnlyCollection<(RasterImageMediaSummary, ITreeNode<TypedMediaSummary> parent)> rasterImages)
        {
            // A lone image counts as initial whatever its IsInitial flag says.
            if (rasterImages.Count == 1)
            {
                return rasterImages.Single().Item1;
            }
            
            // Exactly one flagged image is required. Two images with none flagged, or with both
            // flagged, return null.
            if (rasterImages.Count(n => n.Item1.IsInitial) == 1) 
            {
                return rasterImages.Single(n => n.Item1.IsInitial).Item1;
            }
            
            return null;
        }

        private IReadOnlyCollection<ProjectionContainer> ScanForVolumeProjections(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            // Keeps only raster images whose tree node's parent holds a volume summary; a node
            // without a parent is dropped.
            var projectionContainers = rootTreeNode
                .Find<RasterImageMediaSummary>()
                .Select(rasterImage => new { rasterImage, volumeParent = rasterImage.Item2.Parent?.MediaSummary as VolumeMediaSummary })
                .Where(n => n.volumeParent != null)
                .Select(d => new ProjectionContainer(d.volumeParent, d.rasterImage.Item1, this._context))
                .ToList();
            
            this._createdContainers.AddRange(projectionContainers);
            return projectionContainers;
        }

        private IReadOnlyCollection<ISurfaceContainer> ScanForFacescans(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            // SingleOrDefault throws if the tree holds more than one FsScan node; with none, an
            // empty list is returned and no face scan pairing happens later.
            var fsScanItem = rootTreeNode.Flatten().SingleOrDefault(n => n.MediaSummary is FsScanMediaSummary);
            if (fsScanItem == null)
            {
                return new List<ISurfaceContainer>();
            }
            
            // Only direct children of the FsScan that pass IsValidSurfaceSummary become
            // containers. The first mesh child is taken, but Single throws if a surface has more
            // than one texture sequence child.
            var facescans = fsScanItem.Children.Where(treeNode => treeNode.MediaSummary is SurfaceMediaSummary && this.IsValidSurfaceSummary(treeNode)).Select(treeNode => new SurfaceContainer(treeNode.Parent.MediaSummary, treeNode.MediaSummary as SurfaceMediaSummary, treeNode.Children.Unbox().OfType<MeshMediaSummary>().First(), treeNode.Children.Unbox().OfType<TextureSequenceMediaSummary>().Single(), _context)).ToList();
                
            this._createdContainers.AddRange(facescans);

            return facescans;
        }
        
        private IReadOnlyCollection<SurfaceContainer> ScanForCadCamSurfaces(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            var surfaceContainerLinks = new List<SurfaceContainer>();

            // Every surface node in the tree is matched, including those under the FsScan, so face
            // scan surfaces get a second SurfaceContainer here.
            var surfacesItems = rootTreeNode.Flatten()
                .Where(n => n.MediaSummary is SurfaceMediaSummary);
            if (!surfacesItems.Any())
            {
                return surfaceContainerLinks;
            }
            
            foreach (var treeNode in surfacesItems)
            {
                if (IsValidSurfaceSummary(treeNode))
                {
                    var surfaceContainer = new SurfaceContainer(treeNode.Parent.MediaSummary, treeNode.MediaSummary as SurfaceMediaSummary, treeNode.Children.Unbox().OfType<MeshMediaSummary>().First(), treeNode.Children.Unbox().OfType<TextureSequenceMediaSummary>().Single(), _context);
                    surfaceContainerLinks.Add(surfaceContainer);
                }
            }
            // These containers are not added to _createdContainers; they reach the output only
            // through a CadCamCaseContainer that keeps them.
            return surfaceContainerLinks;
        }
        
        private void ScanForCadCamCases(IRootTreeNode<TypedMediaSummary> rootTreeNode, IReadOnlyCollection<SurfaceContainer> surfaceContainerLinks)
        {
            // As with FsScan, a tree with two CAD/CAM case nodes makes SingleOrDefault throw.
            var cadCamCaseItem = rootTreeNode.Flatten().SingleOrDefault(n => n.MediaSummary is CadCamCaseMediaSummary);
            if (cadCamCaseItem == null)
            {
                return;
            }
            var cadCamCaseSummary = cadCamCaseItem.MediaSummary as CadCamCaseMediaSummary;
            // Cerec cases are left to ScanForCadCamCasesCerec at the end of the build, which gives
            // them no surfaces.
            if (cadCamCaseSummary!.MediaDescriptor.LogicalName == "CADCAM.CadCamCase.Cerec")
            {
                return;
            }

            // Only surfaces reporting they were created from this case are kept; if none match,
            // the case gets no container at all.
            var selfProducedSurface = surfaceContainerLinks.Where(SurfaceContainer => SurfaceContainer.WasCreatedFrom(cadCamCaseSummary)).ToList();
            if (!selfProducedSurface.Any())
            {
                return;
            }

            var cadCamCaseContainer = new CadCamCaseContainer(this._context, cadCamCaseSummary, selfProducedSurface);
            
            this._createdContainers.Add(cadCamCaseContainer);
        }
        
        private void ScanForCadCamCasesCerec(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            // The same single-case lookup as ScanForCadCamCases. Splitting on the logical name
            // means at most one of the two methods creates a container for a given case.
            var item = rootTreeNode.Flatten().SingleOrDefault(n => n.MediaSummary is CadCamCaseMediaSummary);
            if (item == null)
            {
                return;
            }
            
            var cadCamCaseSummary = item.MediaSummary as CadCamCaseMediaSummary;
            if (cadCamCaseSummary!.MediaDescriptor.LogicalName != "CADCAM.CadCamCase.Cerec")
            {
                return;
            }
	        
            var cadCamCaseContainer = new CadCamCaseCerecContainer(this._context, cadCamCaseSummary);
            this._createdContainers.Add(cadCamCaseContainer);
        }

        /// <summary>
        /// Requires at least one mesh child and at least one texture sequence child, which is what
        /// lets the surface scans call First on the mesh without it throwing.
        /// </summary>
        private bool IsValidSurfaceSummary(ITreeNode<TypedMediaSummary> treeNode)
        {
            return treeNode.Children.Unbox().OfType<MeshMediaSummary>().Any() && treeNode.Children.Unbox().OfType<TextureSequenceMediaSummary>().Any();
        }
        
        private IReadOnlyCollection<IVolumeContainer> ScanForVolumes(IRootTreeNode<TypedMediaSummary> rootTreeNode, IReadOnlyCollection<ProjectionContainer> projectionContainers)
        {
            // Pairs each XRay3D scan with every volume found among its children. Each volume
            // receives the projections whose WasCreatedFrom matches it, so a volume with two
            // raster image children gets both ProjectionContainers.
            var volumeContainer = rootTreeNode
                .Find<XRay3DScanMediaSummary>()
                .SelectMany(xrayScan => xrayScan.Item2.Children.Find<VolumeMediaSummary>(), (xrayScan, volume) => new { xrayScan, volume })
                .Select(d => new
                {
                    d.xrayScan,
                    d.volume,
                    projections = projectionContainers.Where(projectionContainer => projectionContainer.WasCreatedFrom(d.volume.Item1)).ToList()
                })
                .Select(d => new VolumeContainer(d.xrayScan.Item1, d.volume.Item1, this._context, d.projections))
                .ToList();
            
            this._createdContainers.AddRange(volumeContainer);
            return volumeContainer;
        }

        private void ScanForVolumesWithSurfaces(IReadOnlyCollection<ISurfaceContainer> facescans, IReadOnlyCollection<IVolumeContainer> volumes)
        {
            // Only the first face scan is used, and every volume is paired with that same one.
            var facescan = facescans.FirstOrDefault();
            if (facescan == null)
            {
                return;
            }
            
            // The projection links come from the volume container rather than being matched again;
            // this lazy Select is evaluated once, by AddRange.
            var volumeWithSurfaceContainer = volumes
                .Select(volumeContainer => new VolumeWithSurfaceContainer(volumeContainer, facescan, this._context, volumeContainer.VolumeProjectionLinks));
		
            this._createdContainers.AddRange(volumeWithSurfaceContainer);
        }
	    
        private void ScanForGeneric(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            // Each extension is grouped with its parent node's summary, which is null when the
            // extension sits on a node without a parent.
            var containers = rootTreeNode.Find<ExtensionMediaSummary>().Select(tuple => new ExtensionContainer(tuple.Item1, tuple.Item2.Parent?.MediaSummary, this._context));
            this._createdContainers.AddRange(containers);
        }

        private void ScanForViewsets(ITreeNode<TypedMediaSummary> treeNode)
        {
            // Only generic scans whose logical name begins with "Viewset", ignoring case, become
            // viewset containers.
            var containers = treeNode
                .Find<GenericScanMediaSummary>()
                .Where(media => media.Item1.MediaDescriptor.LogicalName.StartsWith("Viewset", StringComparison.InvariantCultureIgnoreCase))
                .Select(media => new ViewsetContainer(media.Item1, this._context));
            this._createdContainers.AddRange(containers);
        }
    }
}
