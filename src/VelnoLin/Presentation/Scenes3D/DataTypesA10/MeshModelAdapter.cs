/*
 * Turns a mesh model into a renderable Mesh for 3D scenes. Initialize loads the model, rejects it
 * when it has no vertices or no triangle indices, stores it as Data, and then builds InternalData.
 * To build it, the code finds exactly one texture sequence model near the mesh and attaches a
 * supplier that loads the geometry. InitializeAsync runs the same work as a thread-pool task, and
 * IsInitialized reports success only by whether InternalData exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Scenes3D.DataTypes;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Quatato.Domain;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
    public class MeshModelAdapter : IMeshModelAdapter, IDataAdapter<IMeshModel>, IDataAdapterInternal<Mesh>
    {
        private IMediaManager _mediaManager;
        private ILogger _logger;
        private IMeshModel _data;
        private Mesh _internalData;
        /// <summary>
        /// All four arguments are checked with Assertion.NotNull, but only the media manager and a
        /// logger for the runtime type are kept.
        /// </summary>
        public MeshModelAdapter(IFenterixContainer container, IMediaManager mediaManager, ILoggerService loggerService,
            IFenterixEventAggregator eventAggregator)
        {
            Assertion.NotNull(container, () => container);
            Assertion.NotNull(mediaManager, () => mediaManager);
            Assertion.NotNull(loggerService, () => loggerService);
            Assertion.NotNull(eventAggregator, () => eventAggregator);

            _mediaManager = mediaManager;
            _logger = loggerService.GetLogger(GetType());
        }

        public IMeshModel Data
        {
            get { return _data; }
            private set { _data = value; }
        }

        public Mesh InternalData
        {
            get { return _internalData; }
            private set { _internalData = value; }
        }

        public void Initialize(IMeshModel mesh)
        {
            // Load must run before the vertex and index counts below are read. A null mesh fails
            // at this call.
            mesh.Load();

            if (mesh.Vertices.Count == 0)
                throw new FenterixReadException($"Problem reading model data for category {mesh.MediaDescriptor.Category.ToString()} with GUID {mesh.Guid}");

            if (mesh.TriangleIndices.Count == 0)
            {
                throw new FenterixReadException($"Problem reading model data for category {mesh.MediaDescriptor.Category.ToString()} with GUID {mesh.Guid}");
            }

            // Data is set before conversion. If conversion then fails, Data still holds the model
            // while InternalData is null and IsInitialized returns false.
            Data = mesh;

            try
            {
                InternalData = ConvertFenterixMediaBaseToMesh(_mediaManager, mesh);
            }
            catch (Exception e)
            {
                // InternalData is cleared because a failed conversion never assigns it. Without
                // this, a value from an earlier successful Initialize call would keep
                // IsInitialized true.
                InternalData = null;
                e.WrapToFenterixException(new FenterixReadException(
                    $"Problem reading model data for category {mesh.MediaDescriptor.Category.ToString()} with GUID {mesh.Guid}",
                    e));
            }
        }

        public Task InitializeAsync(IMeshModel mesh)
        {
            // Runs the synchronous Initialize on the thread pool, so any exception it raises
            // surfaces through the returned task.
            return Task.Run(() => { Initialize(mesh); });
        }

        public bool IsInitialized()
        {
            return InternalData != null;
        }

        private static Mesh ConvertFenterixMediaBaseToMesh(IMediaManager mediaManager, IMeshModel meshModel)
        {
            if (meshModel == null)
                throw new FenterixMissingArgumentException(nameof(meshModel));

            // Collects texture sequence models from the mesh model and its whole child subtree.
            // For example, a mesh with one texture child yields a one-element list.
            IList<ITextureSequenceModel> textureSequences =
                meshModel.GetSelfAndAllChildrenModels().Where(baseModel => (baseModel.MediaDescriptor.Category == MediaCategory.TextureSequence))
                    .OfType<ITextureSequenceModel>()
                    .ToList();

            // The search widens to the parent's subtree only when the mesh's own subtree has no
            // texture sequence. That wider subtree also covers sibling models.
            if (textureSequences.Count == 0 && meshModel.ParentNode != null)
            {
                textureSequences =
                    meshModel.ParentNode.GetSelfAndAllChildrenModels().Where(baseModel => (baseModel.MediaDescriptor.Category == MediaCategory.TextureSequence))
                        .OfType<ITextureSequenceModel>()
                        .ToList();
            }

            if (textureSequences == null || textureSequences.Count == 0)
                throw new FenterixElementNotFoundException(
                    $"Couldn't find texture for Mesh with MediaGUID = '{meshModel.Guid}'");

            // Exactly one texture sequence is accepted. Zero raises element-not-found, and two or
            // more raise invalid data.
            if (textureSequences.Count > 1)
                throw new FenterixInvalidDataException($"Multiple textures found for: {meshModel.Guid}");

            var textureSequence = textureSequences.First();
            // The texture sequence is loaded before the supplier for this model and texture is
            // created. LoadMesh is then called through mesh.MeshSupplier after
            // SetExternalDataSupplier has run.
            textureSequence.Load();
            Mesh mesh = new Mesh();
            mesh.SetExternalDataSupplier(new MeshSupplierFenterix(meshModel, textureSequence, mediaManager));
            mesh.MeshSupplier.LoadMesh();

            return mesh;
        }
    }
}
