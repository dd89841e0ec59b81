/*
 * Keeps one list of snippet buttons for an indication editor and shows it through two filtered
 * views: the first nine entries and the rest. UpdateTextTemplates rebuilds the list from the
 * repository's templates for a classification. Each button writes its long text into the selected
 * item's description. When there are more than nine templates, a "..." button at the ninth
 * position opens the popup that holds the remainder.
 */
using VelnoLin.Presentation.Common.Commands;
using Evvovik.Exposure.Client.ViewModels;
using Evvovik.Exposure.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Evvovik.Exposure.Client
{
	public class SnippetViewHelper
	{

		private const int NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY = 9;

		private readonly IList<ButtonViewModel> _textSnippets = new List<ButtonViewModel>();
		private readonly SnippetRepository _repo;

		public CollectionViewSource FirstTextSnippets { get; }
		public CollectionViewSource MoreTextSnippets { get; }

		public SnippetViewHelper()
		{
			_repo = new SnippetRepository(CultureInfo.CurrentUICulture);
			FirstTextSnippets = new CollectionViewSource {Source = _textSnippets};
			// Filtering is by list position: indices 0 to 8 appear in the first view and 9 onwards
			// in the second, so the two views never overlap.
			FirstTextSnippets.View.Filter = item => _textSnippets.IndexOf((ButtonViewModel) item) < NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY;
			MoreTextSnippets = new CollectionViewSource {Source = _textSnippets};
			MoreTextSnippets.View.Filter = item => _textSnippets.IndexOf((ButtonViewModel) item) > (NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY - 1);
		}

		private static ButtonViewModel BuildButtonViewModel(IndicationText textTemplate, RealIndicationViewModel realIndicationViewModel)
			=> new ButtonViewModel(textTemplate.ShortText, new FenterixUICommand(() =>
			{
				realIndicationViewModel.MorePopupIsOpen = false;
				// An empty or whitespace description is replaced by the template text. Otherwise
				// the text is appended, so "caries" plus "deep" gives "caries; deep".
				if (realIndicationViewModel.SelectedItem.Description == null || realIndicationViewModel.SelectedItem.Description.Trim().IsNullOrEmpty())
				{
					realIndicationViewModel.SelectedItem.Description = textTemplate.LongText;
				}
				else
				{
					realIndicationViewModel.SelectedItem.Description = $"{realIndicationViewModel.SelectedItem.Description}; {textTemplate.LongText}";
				}
			}, () => realIndicationViewModel.SelectedItem != null));


		private System.Collections.Generic.IEnumerable<IndicationText>  GetRelevantTextTemplates(string classification)
		{
			// The checks are case-sensitive and the first match wins. A classification containing
			// none of the keywords gets the general template list.
			if(classification.Contains("Intraoral"))
			{
				return _repo.TextTemplatesForIntraoral;
			}

			if(classification.Contains("OPG"))
			{
				return _repo.TextTemplatesForPan;
			}

			if(classification.Contains("Ceph"))
			{
				return _repo.TextTemplatesForCeph;
			}

			if(classification.Contains("Volume"))
			{
				return _repo.TextTemplatesFor3D;
			}

			return _repo.TextTemplates;
		}

		// Modifies _textSnippets, which refreshes the UI-read-only FirstTextSnippets & MoreTextSnippets
		public void UpdateTextTemplates(RealIndicationViewModel realIndicationViewModel, string classification)
		{
			var buttonViewModels = GetRelevantTextTemplates(classification).Select(item => BuildButtonViewModel(item, realIndicationViewModel));

			_textSnippets.Clear();
			_textSnippets.AddRange(buttonViewModels);

			if (_textSnippets.Count > NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY)
			{
				var moreListButtonViewModel = new ButtonViewModel("...", new FenterixUICommand(() => realIndicationViewModel.MorePopupIsOpen = true, () => realIndicationViewModel.SelectedItem != null));
				// With 12 templates, "..." goes in at index 8. The first view then shows 8
				// templates plus "...", and the second shows the remaining 4.
				_textSnippets.Insert(NUMBER_OF_TEXT_SNIPPETS_TO_DISPLAY - 1, moreListButtonViewModel);
			}
			// The backing list sends no change notifications, so both views must be refreshed to
			// pick up the new contents.
			FirstTextSnippets.View.Refresh();
			MoreTextSnippets.View.Refresh();
		}
	}
}
