/*
 * Builds buttons that add predefined text snippets to the selected finding's description. Snippets
 * come from resource pairs: a title under Button_TextSnippet_ plus a number and a text under
 * TextSnippet_ plus the same number. The resource set used is the first one, among UI culture,
 * current culture, en-US and en, that has any title key. Buttons are sorted by number; past nine
 * of them, a More button that toggles a popup takes the ninth slot, and the remaining buttons go
 * to the popup. A click closes the popup, adds the text to the finding and commits it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Types;

namespace Evvovik.Presentation.Diagnosis
{
    public class TextSnippetPanelViewModel : NotifyPropertyChangedBase
    {
        class TextSnippet
        {
            public int Index { get; set; }

            public string Title { get; set; }

            public string Description { get; set; }
        }

        private const string BUTTON_TEXT_SNIPPET = "Button_TextSnippet_";
        private const string TEXT_SNIPPET = "TextSnippet_";
        private const int NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY = 9;

        private readonly Contracts.IDiagnosisViewModel _diagnosisViewModel;
        private bool _morePopupIsOpen;

        public TextSnippetPanelViewModel(Contracts.IDiagnosisViewModel diagnosisViewModel)
        {
            _diagnosisViewModel = diagnosisViewModel;

            // Each lookup may fall back to parent cultures, so a culture with no resources of its
            // own can still match through its parent.
            var resourceSet =
                GetResourceSet(CultureInfo.CurrentUICulture) ??
                GetResourceSet(CultureInfo.CurrentCulture) ??
                GetResourceSet(new CultureInfo("en-US")) ??
                GetResourceSet(new CultureInfo("en"));

            // Sorting uses the parsed number, so 10 follows 9 rather than 1; entries with empty
            // titles are dropped after sorting.
            var textSnippetViewModels =
                resourceSet.Cast<DictionaryEntry>()
                    .Where(it => it.Key.ToString().StartsWith(BUTTON_TEXT_SNIPPET))
                    .Select(it => BuildTextSnippet(it, resourceSet))
                    .OrderBy(it => it.Index)
                    .Where(it => !string.IsNullOrEmpty(it.Title))
                    .Select(CreateButton)
                    .ToList();

            if (textSnippetViewModels.Count > NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY)
            {
                var moreButton = new FindingTextSnippetViewModel
                {
                    ButtonTitle = Evvovik.Diagnosis.Resources.Properties.Resources.ButtonText_More,
                    ButtonCommand = new FenterixUICommand(_ => MorePopupIsOpen = !MorePopupIsOpen, _ => true)
                };
                // With 12 snippets the list grows to 13; inserting at index 8 puts More ninth, so
                // the panel shows snippets 1 to 8 plus More, and the popup holds the other 4.
                textSnippetViewModels.Insert(8, moreButton);
            }
               

            // Take and Skip are lazy views over the finished list, so they are re-evaluated each
            // time a binding enumerates them.
            FirstFiveTextSnippets = textSnippetViewModels.Take(NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY);
            MoreTextSnippets = textSnippetViewModels.Skip(NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY);
        }

        public IEnumerable<FindingTextSnippetViewModel> FirstFiveTextSnippets { get; private set; }

        public IEnumerable<FindingTextSnippetViewModel> MoreTextSnippets { get; private set; }

        public bool MorePopupIsOpen
        {
            get { return _morePopupIsOpen; }
            set
            {
                CompareSetRaiseProperty(ref _morePopupIsOpen, value, () => MorePopupIsOpen);
            }
        }

        private static TextSnippet BuildTextSnippet(DictionaryEntry resource, ResourceSet resourceSet)
        {
            // The key suffix must parse as an integer, otherwise int.Parse throws; GetString
            // yields null when no matching TextSnippet_ key exists.
            var id = resource.Key.ToString().Substring(BUTTON_TEXT_SNIPPET.Length);
            var textSnippet = new TextSnippet
            {
                Title = (string) resource.Value,
                Index = int.Parse(id),
                Description = resourceSet.GetString(TEXT_SNIPPET + id)
            };

            return textSnippet;
        }

        private FindingTextSnippetViewModel CreateButton(TextSnippet findingTextSnippet)
        {
            var findingTextSnippetViewModel = new FindingTextSnippetViewModel
            {
                ButtonTitle = findingTextSnippet.Title,
                ButtonCommand = new FenterixUICommand(o =>
                {
                    MorePopupIsOpen = false;
                    var currentFinding = _diagnosisViewModel.SelectedItem;
                    // Blank or whitespace text is replaced; otherwise the snippet is appended,
                    // e.g. "Caries" plus "Filling" gives "Caries; Filling". Assigning Text goes
                    // through the finding's setter, so a first text also triggers the parent's
                    // save.
                    currentFinding.Text = string.IsNullOrWhiteSpace(currentFinding.Text) ? findingTextSnippet.Description : string.Format("{0}; {1}", currentFinding.Text, findingTextSnippet.Description);
                    _diagnosisViewModel.CommitCurrentItem();
                },
                    o => _diagnosisViewModel.SelectedItem != null)
            };

            return findingTextSnippetViewModel;
        }

        private static ResourceSet GetResourceSet(CultureInfo desiredCultureInfo)
        {
            var resourceSet = Evvovik.Diagnosis.Resources.Properties.Resources.ResourceManager.GetResourceSet(desiredCultureInfo, true, true);

            if (!ContainsFindingTextSnippets(resourceSet))
                resourceSet = null;

            return resourceSet;
        }

        private static bool ContainsFindingTextSnippets(ResourceSet resourceSet)
        {
            // True when at least one snippet title key exists; description keys alone do not
            // count.
            return resourceSet.Cast<DictionaryEntry>().Count(it => it.Key.ToString().StartsWith(BUTTON_TEXT_SNIPPET)) > 0;
        }
    }
}
