/*
 * Saves a tree of media models and then stores any legacy metadata attached to each model in it.
 * The legacy metadata namespace is fetched once in the constructor and reused for every save.
 * SaveTree first persists the whole tree, then walks the root and all its descendants. For each
 * model, SaveLegacyMetadata writes every legacy metadata mixin the model carries.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.Sidexis.Business.Common.Media
{
  public class MediaSaver : IMediaSaver
  {
    private readonly INamespace _legacyNamespace;

    public MediaSaver(INamespaceRepository namespaceRepository)
    {
      // Looked up once per instance, so every later save writes to this same namespace.
      _legacyNamespace = namespaceRepository.GetNamespaceFor("ExternalLegacyMetadata");
    }

    public void SaveTree(IMediaBaseModelRoot root)
    {
      // The tree is persisted before any legacy metadata is stored for its models.
      root.SaveTree();

      foreach (var mediaBaseModel in root.GetSelfAndAllChildrenModels())
        SaveLegacyMetadata(mediaBaseModel);
    }

    private void SaveLegacyMetadata(IMediaBaseModel mediaBaseModel)
    {
      Assertion.NotNull(mediaBaseModel, () => mediaBaseModel);

      // The three mixin checks are independent, so a model carrying several mixins stores each of
      // them. Each cast throws InvalidCastException if the model lacks the matching interface.
      if (mediaBaseModel.Mixin().Has<LegacyMetadataScan>())
        _legacyNamespace.StoreMetadataFor((IScanModel)mediaBaseModel, mediaBaseModel.Mixin().Get<LegacyMetadataScan>());

      if (mediaBaseModel.Mixin().Has<LegacyMetadataRasterImage>())
        _legacyNamespace.StoreMetadataFor((IRasterImageModel)mediaBaseModel, mediaBaseModel.Mixin().Get<LegacyMetadataRasterImage>());

      if (mediaBaseModel.Mixin().Has<LegacyMetadataVolume>())
        _legacyNamespace.StoreMetadataFor((IVolumeModel)mediaBaseModel, mediaBaseModel.Mixin().Get<LegacyMetadataVolume>());
    }
  }
}
