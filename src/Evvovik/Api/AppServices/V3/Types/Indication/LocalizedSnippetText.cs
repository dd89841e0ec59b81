namespace Evvovik.Api.AppServices.V3.Types.Indication
{
    /// <summary>
    /// One snippet text entry.
    /// </summary>
    public class LocalizedSnippetText
    {
        public string Text { get; set; }
    }
}
