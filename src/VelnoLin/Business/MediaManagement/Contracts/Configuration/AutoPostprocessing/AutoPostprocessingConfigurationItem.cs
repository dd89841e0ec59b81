using System;
using System.Globalization;

namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing
{
    /// <summary>
    /// The automatic post-processing of one image type: whether it runs, its filter and its brightness.
    /// </summary>
    public class AutoPostprocessingConfigurationItem
    {
        private const string AutopostKey = "Autopost";
        private const string FilterKey = "Filter";
        private const string BrightnessKey = "Brightness";

        public AutoPostprocessingConfigurationItem()
        {
            ImageType = AutoPostProcImageType.Unknown;
        }

        public AutoPostprocessingConfigurationItem(string imageType)
        {
            AutoPostProcImageType type;
            ImageType = Enum.TryParse(imageType, true, out type) ? type : AutoPostProcImageType.Unknown;
        }

        public AutoPostProcImageType ImageType { get; set; }

        public bool Autopost { get; set; }

        public AutoPostProcFilterType Filter { get; set; }

        public int Brightness { get; set; }

        /// <summary>
        /// Reads the item from an ini section given as '\n'-separated "key=value" lines; the keys of this
        /// image type are the type's name followed by Autopost (0/1), Filter (a filter name) and Brightness.
        /// Returns false, and leaves the item as it was, when the section holds no key of this type.
        /// </summary>
        public bool InitializeFromIni(string section)
        {
            if (string.IsNullOrEmpty(section) || ImageType == AutoPostProcImageType.Unknown)
            {
                return false;
            }

            string prefix = ImageType.ToString();
            bool found = false;
            foreach (string line in section.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, separator).Trim();
                string value = line.Substring(separator + 1).Trim();
                if (!key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string name = key.Substring(prefix.Length);
                int number;
                AutoPostProcFilterType filter;
                if (name.Equals(AutopostKey, StringComparison.OrdinalIgnoreCase))
                {
                    Autopost = value == "1" || value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
                    found = true;
                }
                else if (name.Equals(FilterKey, StringComparison.OrdinalIgnoreCase) && Enum.TryParse(value, true, out filter))
                {
                    Filter = filter;
                    found = true;
                }
                else if (name.Equals(BrightnessKey, StringComparison.OrdinalIgnoreCase)
                         && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    Brightness = number;
                    found = true;
                }
            }
            return found;
        }
    }
}
