/*
 * Builds localized lists of indication text snippets from the project's string resources, one list
 * each for common, Ceph, 3D, Pan and intraoral. Each list pairs a button label with the diagnostic
 * text that shares its numeric suffix, and is sorted by that number. If a culture has no matching
 * entries, the invariant resources are used instead. All lists are filled once in the constructor,
 * so a different culture needs a new repository.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Exposure.Common
{
    using Evvovik.Exposure.Resources.Properties;

    public class SnippetRepository : ISnippetRepository
    {
        private readonly IReadOnlyCollection<IndicationText> _textTemplates;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesForCeph;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesFor3D;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesForPan;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesForIntraoral;

        public SnippetRepository(CultureInfo culture)
        {
            // Each category uses its own pair of key prefixes: one for the button label and one
            // for the text.
            _textTemplates = GetTextTemplates(culture, "ButtonText_COMMON_", "Diag_COMMON_");
            _textTemplatesForCeph = GetTextTemplates(culture, "ButtonText_CEPH_", "Diag_CEPH_");
            _textTemplatesFor3D = GetTextTemplates(culture, "ButtonText_3D_", "Diag_3D_");
            _textTemplatesForPan = GetTextTemplates(culture, "ButtonText_OPG_", "Diag_OPG_");
            _textTemplatesForIntraoral = GetTextTemplates(culture, "ButtonText_IO_", "Diag_IO_");
        }

        public IReadOnlyCollection<IndicationText> TextTemplates => _textTemplates;

        public IReadOnlyCollection<IndicationText> TextTemplatesForCeph => _textTemplatesForCeph;

        public IReadOnlyCollection<IndicationText> TextTemplatesFor3D => _textTemplatesFor3D;

        public IReadOnlyCollection<IndicationText> TextTemplatesForPan => _textTemplatesForPan;

        public IReadOnlyCollection<IndicationText> TextTemplatesForIntraoral => _textTemplatesForIntraoral;

        private static IReadOnlyCollection<IndicationText> GetTextTemplates(CultureInfo culture, string buttonResourcePrefix, string textResourcePrefix)
        {
            // The two flags let ResourceManager load the set if needed and fall back to parent
            // cultures. The invariant fallback only happens when no key in the set starts with the
            // button prefix.
            var templateDictionary = FillTemplateDictionary(Resources.ResourceManager.GetResourceSet(culture, true, true), buttonResourcePrefix, textResourcePrefix);
            if (!templateDictionary.Any())
            {
                templateDictionary = FillTemplateDictionary(Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true), buttonResourcePrefix, textResourcePrefix);
            }
            // OrderBy is stable, so snippets with the same Index keep the order in which the
            // resource set listed them.
            return templateDictionary.Values.OrderBy(it => it.Index).ToList();
        }

        private static IDictionary<string, IndicationText> FillTemplateDictionary(System.Resources.ResourceSet resourceSet, string buttonResourcePrefix, string textResourcePrefix)
        {
            var templateDictionary = new Dictionary<string, IndicationText>();
            foreach (DictionaryEntry de in resourceSet)
            {
                var key = de.Key.ToString();
                if (key.StartsWith(buttonResourcePrefix))
                {
                    var buttonText = (string)de.Value;
                    // For key ButtonText_CEPH_3 the suffix is 3, the text comes from Diag_CEPH_3
                    // and Index is 3. A non-numeric suffix such as 3a leaves Index at 0, and a
                    // missing Diag entry gives a null text.
                    var suffix = key.Substring(buttonResourcePrefix.Length);
                    var text = resourceSet.GetString(textResourcePrefix + suffix);
                    int.TryParse(suffix, out var index);
                    var snippetItem = new IndicationText(index, buttonText, text);
                    templateDictionary[key] = snippetItem;
                }
            }
            return templateDictionary;
        }
    }
}
