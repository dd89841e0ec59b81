/*
 * Contract for the coverflow popup view model. It holds four lists of label-and-count entries, for
 * alphabet letters, birth years, first-name initials and last-image years, and it can navigate to
 * a letter.
 */
using System.Collections.Generic;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IPopupCoverflowViewModel : IViewModel<IPatientManagementModel>
    {
        IList<IPopupCoverflowItemData> AlphabetList { get; }

        IList<IPopupCoverflowItemData> BirthyearList { get; }

        IList<IPopupCoverflowItemData> FirstNameInitialLetterList { get; }

        IList<IPopupCoverflowItemData> LastImageYearList { get; }

        void NavigateToLetter(string letter);
    }
}
