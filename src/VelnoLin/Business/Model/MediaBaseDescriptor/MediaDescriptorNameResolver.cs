/*
 * Resolves a descriptor's short or verbose name for a culture by trying a fixed chain of cultures,
 * widening each one through its parent cultures, until one has a stored localization. The two
 * public methods differ only in the property name they pass to TranslateProperty.
 * TranslateProperty chooses which cultures to try and hands each one to DoTranslateProperty for
 * the lookup.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using System.Globalization;
using System.Linq;

namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// The class is used to get the localized name of the media
    /// </summary>
    public class MediaDescriptorNameResolver : IMediaDescriptorNameResolver
    {
        #region IMediaBaseDescriptorModel
        /// <inheritdoc />
        public string ShortName(IMediaBaseDescriptorModel descriptor, CultureInfo? culture = null) => TranslateProperty(descriptor, "ShortName", culture);
        /// <inheritdoc />
        public string VerboseName(IMediaBaseDescriptorModel descriptor, CultureInfo? culture = null) => TranslateProperty(descriptor, "VerboseName", culture);
        #endregion

        #region Private Method
        private static string TranslateProperty(object descriptor, object property, CultureInfo? culture = null)
        {
            var description = string.Empty;
            // A requested culture is tried first. A null or empty result from it falls through to
            // the chain below.
            if (null != culture)
            {
                description = DoTranslateProperty(descriptor, property, culture);
            }
            if (description.IsNullOrEmpty())
            {
                var name = DoTranslateProperty(descriptor, property, CultureInfo.CurrentUICulture);
                // From here on only null moves on to the next fallback, so an empty name stored
                // for the UI culture is returned as it is. The order is current UI culture,
                // current culture, en-US, en, and then the first key the localization dictionary
                // enumerates.
                if (null == name)
                {
                    name = DoTranslateProperty(descriptor, property, CultureInfo.CurrentCulture);
                    if (null == name)
                    {
                        name = DoTranslateProperty(descriptor, property, new CultureInfo("en-US"));
                        if (null == name)
                        {
                            name = DoTranslateProperty(descriptor, property, new CultureInfo("en"));
                            if (null == name)
                            {
                                // When the descriptor has no localizations at all, First throws
                                // InvalidOperationException.
                                name = DoTranslateProperty(descriptor, property, ((IMediaBaseDescriptorModel)descriptor).DescriptorLocalizations.Keys.First());
                            }
                        }
                    }
                }
                description = name;
            }

            return description;
        }

        private static string? DoTranslateProperty(object descriptor, object property, object culture)
        {
            // Stops at the invariant culture, whose Name is empty, so an invariant culture passed
            // in yields null at once. For example, asking for de-CH with only de stored checks
            // de-CH, then finds de and returns its name.
            while (((CultureInfo)culture).Name != string.Empty)
            {
                // A property name other than ShortName or VerboseName matches neither branch
                // below, so the loop moves on through the parents and ends with null.
                if (((IMediaBaseDescriptorModel)descriptor).DescriptorLocalizations.ContainsKey((CultureInfo)culture))
                {
                    if ((string)property == "ShortName")
                    {
                        var translations = ((IMediaBaseDescriptorModel)descriptor).DescriptorLocalizations[(CultureInfo)culture];
                        return translations.ShortName;
                    }
                    if ((string)property == "VerboseName")
                    {
                        var translations = ((IMediaBaseDescriptorModel)descriptor).DescriptorLocalizations[(CultureInfo)culture];
                        return translations.VerboseName;
                    }
                }
                culture = ((CultureInfo)culture).Parent;
            }

            return null;
        }
        #endregion
    }
}
