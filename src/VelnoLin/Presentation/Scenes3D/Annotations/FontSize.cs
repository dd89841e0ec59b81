namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// Label sizes of the 2D measurements: medium is the engine's default annotation size (12), small a step below.
    /// </summary>
    public static class FontSize
    {
        public const double FontSizeMedium = 12;

        public const double FontSizeSmall = 10;
    }
}
