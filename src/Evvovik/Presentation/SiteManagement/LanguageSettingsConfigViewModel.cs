using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Presentation.Common;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// The language page of the settings: the languages to choose from and the model's choice; a choice marks the page
    /// modified, so that the settings save it.
    /// </summary>
    public class LanguageSettingsConfigViewModel : ViewModelBase<ILanguageSettingsConfigModel>, ILanguageSettingsConfigViewModel
    {
        public IList<CultureInfo> Languages { get; } = CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(culture => culture.DisplayName).ToList();

        /// <summary>
        /// The current UI culture until the model holds a choice: the model takes it when the view is built.
        /// </summary>
        public CultureInfo SelectedLanguage
        {
            get { return Model?.SelectedUserLanguage ?? CultureInfo.CurrentUICulture; }
            set
            {
                if (value != null && !value.Equals(SelectedLanguage))
                {
                    Model.SelectedUserLanguage = value;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => SelectedLanguage);
                }
            }
        }
    }
}
