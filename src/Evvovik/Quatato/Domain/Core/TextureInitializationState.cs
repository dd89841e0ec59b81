namespace Evvovik.Quatato.Domain.Core
{
    /// <summary>Whether a renderer's texture holds the current image or still has to be (re)built from it.</summary>
    public enum TextureInitializationState
    {
        NotUpToDate,
        UpToDate
    }
}
