/*
 * Declares a color source that offers a preset list, lookup by index, and a color that is not
 * among the already used ones.
 */
namespace VelnoLin.Tools.Extensions.Color.Contracts
{
    using System.Collections.Generic;
    using System.Windows.Media;

    /// <summary>Provides colors</summary>
    public interface IColorProvider
    {
        IEnumerable<Color> PresetColors { get; }

        Color GetColor(int index);


        Color GetUnusedColor(IEnumerable<Color> alreadyUsedColors);
    }
}
