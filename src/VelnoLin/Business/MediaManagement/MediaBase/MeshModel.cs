/*
 * Holds a 3D mesh as triangle and vertex lists, together with the axis-aligned bounding box of its
 * vertex positions. Import replaces both lists, re-estimates the memory size and recomputes that
 * box in one step. The CadCam mesh descriptor is read from and written to a metadata namespace
 * through the base class's refresh and store hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase;

public class MeshModel : MediaBaseModel, IMeshModel
{
    private readonly INamespace _namespace;
    private readonly IList<Triangle> _triangleIndices;
    private readonly IList<Vertex> _vertices;
    private Rect3D _extent;
    private bool _disposed;

    public MeshModel(IFenterixContainer container, ILocker locker, IOrderManager orderManagementFacade,
                     IFindingDataService findingDataService, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
                     INamespaceRepository namespaceRepository,
                     ILoaderSaverLocator loaderSaverLocator, ILoggerService loggerService, IRenderService renderService)
        : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade,
               mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
    {
        // Both metadata hooks use this namespace, so whatever StoreDerivedMetadata writes is what
        // DoRefreshMetadata later reads back.
        _namespace = namespaceRepository.GetNamespaceFor("FENTERIX.Internal.MediaBaseModel");
        DataFileExtension = ".obj";

        MeshDescriptor = default;

        _triangleIndices = new List<Triangle>();
        _vertices = new List<Vertex>();
        // Stays empty until Import is called with at least one vertex.
        _extent = Rect3D.Empty;
    }

    public IList<Vertex> Vertices => _vertices;
    public IList<Triangle> TriangleIndices => _triangleIndices;
    public Rect3D Extent => _extent;
    public override string DefaultFileType => "OBJ.Mesh";

    public CadCamMeshDescriptor MeshDescriptor { get; set; }

    /// <summary>
    /// Clears the import hash and estimates memory as 12 per triangle plus 116 per vertex; for
    /// example, 10 triangles and 4 vertices give 120 + 464 = 584. The lists are cleared before the
    /// new items are added, so Import replaces the mesh rather than appending to it. The extent is
    /// computed last, because it reads the newly filled vertex list.
    /// </summary>
    public void Import(IList<Triangle> indexList, IList<Vertex> vertexList)
    {
        ImportHash = null;

        var indexSpace = (ulong)(indexList.Count * 12);
        var vertexSpace = (ulong)vertexList.Count * 116;
        CalculatedMemorySize = indexSpace + vertexSpace;

        _triangleIndices.Clear();
        _vertices.Clear();

        _triangleIndices.AddRange(indexList);
        _vertices.AddRange(vertexList);

        _extent = CalculateMeshExtent();
    }

    /// <summary>
    /// Seeding the minimums with double.MaxValue and the maximums with double.MinValue lets the
    /// first vertex set both bounds. For vertices (0,0,0) and (2,1,3) the result has origin (0,0,0)
    /// and size (2,1,3); a single vertex gives a zero-size box at that point.
    /// </summary>
    private Rect3D CalculateMeshExtent()
    {
        if (Vertices.Count == 0)
        {
            return Rect3D.Empty;
        }

        var minX = double.MaxValue;
        var minY = double.MaxValue;
        var minZ = double.MaxValue;
        var maxX = double.MinValue;
        var maxY = double.MinValue;
        var maxZ = double.MinValue;

        foreach (var vertex in Vertices.Select(v => v.Position))
        {
            minX = Math.Min(minX, vertex.X);
            minY = Math.Min(minY, vertex.Y);
            minZ = Math.Min(minZ, vertex.Z);
            maxX = Math.Max(maxX, vertex.X);
            maxY = Math.Max(maxY, vertex.Y);
            maxZ = Math.Max(maxZ, vertex.Z);
        }

        // With no vertices, Rect3D.Empty has already been returned above.
        return new Rect3D(minX, minY, minZ, maxX - minX, maxY - minY, maxZ - minZ);
    }

    /// <summary>
    /// Overwrites the current descriptor with the one stored in the namespace for this model.
    /// </summary>
    protected override void DoRefreshMetadata(IAcquisitionInfoSource acquisitionInfoSource)
    {
        var metaData = _namespace.LoadMetadataFor<IMediaBaseModel, MeshMetadata>(this);
        MeshDescriptor = metaData.MeshDescriptor;
    }

    protected override void StoreDerivedMetadata()
    {
        // Only the descriptor is persisted; the geometry itself is not part of this metadata.
        var metaData = new MeshMetadata(MeshDescriptor);
        _namespace.StoreMetadataFor<IMediaBaseModel, MeshMetadata>(this, metaData);
    }

    /// <summary>
    /// The base Dispose runs on every call, ahead of the guard; the flag only prevents the list
    /// clearing from running more than once.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (_disposed)
        {
            return;
        }

        // The lists are emptied only on an explicit dispose, not on the finalizer path.
        if (disposing)
        {
            TriangleIndices.Clear();
            Vertices.Clear();
        }

        _disposed = true;
    }
}
