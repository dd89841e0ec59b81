/*
 * Translates media classification keys into localized display texts for WPF bindings, and back.
 * Convert looks up one key, or each key of a sequence, in MediaClassificationResources for the
 * binding culture. The all-categories text from BasicResources passes through unchanged.
 * ConvertBack returns the key whose localized value matches the shown text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Windows.Data;
using VelnoLin.Resources.Properties;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Galdedor.Presentation.Common.Converters
{
    public class MediaClassificationValueConverter : IValueConverter
    {
        #region IValueConverter interface

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringValue = value as string;

            if (stringValue != null)
            {
                if (stringValue == BasicResources.AllClassificationCategories)
                {
                    return BasicResources.AllClassificationCategories;
                }

                // ResourceManager yields null for a key it has no entry for, so an unknown
                // classification shows as empty.
                return MediaClassificationResources.ResourceManager.GetString(stringValue, culture);
            }
            
            // A sequence is converted only when the target asks for IEnumerable; each entry is
            // handled like a single key.
            if (value != null && targetType == typeof(IEnumerable))
            {
                Collection<string> foo = new Collection<string>();
                foreach (string entry in (IEnumerable<string>)value)
                {
                    if (entry == BasicResources.AllClassificationCategories)
                    {
                        foo.Add(BasicResources.AllClassificationCategories);
                    }
                    else
                    {
                        foo.Add(MediaClassificationResources.ResourceManager.GetString(entry, culture));
                    }
                }

                return foo;
            }

            // Null or any other input leaves the target value unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;
            if (stringValue != null)
            {
                // Scans this culture's resource set, falling back to parent cultures, and returns
                // the first key whose value equals the text.
                foreach (DictionaryEntry resource in MediaClassificationResources.ResourceManager.GetResourceSet(culture, false, true))
                {
                    if ((string)value == BasicResources.AllClassificationCategories)
                    {
                        return BasicResources.AllClassificationCategories;
                    }

                    if (stringValue == (resource.Value as string))
                    {
                        return resource.Key;
                    }
                }
            }

            // Text matching no resource yields an empty key.
            return string.Empty;
        }

        #endregion
    }
}
