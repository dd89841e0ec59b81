/*
 * Supplies colors from six presets and from random RGB values. GetUnusedColor returns the first
 * preset that is not close to any color already in use. Otherwise it draws random colors until one
 * is distinct or 1000 have been tried. Closeness is a weighted RGB distance below 300.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Color.Contracts;

namespace VelnoLin.Tools.Extensions.Color
{
    using Color = System.Windows.Media.Color;

    public class ColorProvider : IColorProvider
    {
        readonly Color[] _presetColors;

        readonly Random _random;

        public ColorProvider()
        {
            _random = new Random();
            _presetColors = new[] {
                Colors.Red,
                Colors.Green,
                Colors.Blue,
                Colors.Cyan,
                Colors.Magenta,
                Colors.Yellow
            };
        }

        public IEnumerable<Color> PresetColors { get { return _presetColors; } }

        public Color GetColor(int index)
        {
            // Any index from the preset count upward gets a new random color, and a negative index
            // throws from the array access.
            if (index >= _presetColors.Length) return GetRandomColor();
            return _presetColors[index];
        }

        public Color GetUnusedColor(IEnumerable<Color> alreadyUsedColors)
        {
            // Makes a list once, so a lazy sequence is not enumerated again for every candidate
            // color.
            IList<Color> list = (alreadyUsedColors as IList<Color>) ?? alreadyUsedColors.ToList();
            foreach(var color in _presetColors)
            {
                if (IsDistinctColor(color, list))
                { 
                    return color; 
                }
            }

            Color result;
            int maxTries = 0;
            do
            {
                result = GetRandomColor();
                maxTries++;
            }
            while (!IsDistinctColor(result, list) && maxTries < 1000);

            return result;
        }

        static bool IsDistinctColor(Color target, IEnumerable<Color> colorList)
        {
            return !colorList.Any(color => AreColorsClose(target, color));
        }

        static bool AreColorsClose(Color color1, Color color2)
        {
            long rMean = ((long)color1.R + (long)color2.R) / 2;

            long r = (long)color1.R - (long)color2.R;
            long g = (long)color1.G - (long)color2.G;
            long b = (long)color1.B - (long)color2.B;

            // Red and blue are weighted by the mean red, and the shift by 8 divides by 256. Black
            // against white gives 162308 + 260100 + 162562 = 584970, whose root of about 765 is
            // far above 300.
            return Math.Sqrt((((512 + rMean) * r * r) >> 8) + 4 * g * g + (((767 - rMean) * b * b) >> 8)) < 300;
        }

        Color GetRandomColor()
        {
            return Color.FromRgb((byte)_random.Next(256), (byte)_random.Next(256), (byte)_random.Next(256));
        }
    }
}
