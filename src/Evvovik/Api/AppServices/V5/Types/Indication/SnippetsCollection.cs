/*
 * Groups snippet texts into five arrays: a common set plus one each for ceph, volume, pan and
 * intraoral takes; any array may be null.
 */
namespace Evvovik.Api.AppServices.V5.Types.Indication
{
    public class SnippetsCollection
    {
        public LocalizedSnippetText[] CommonSnippets { get; set; }

        public LocalizedSnippetText[] CephSnippets { get; set; }

        public LocalizedSnippetText[] VolumeSnippets { get; set; }

        public LocalizedSnippetText[] PanSnippets { get; set; }

        public LocalizedSnippetText[] IntraoralSnippets { get; set; }
    }
}
