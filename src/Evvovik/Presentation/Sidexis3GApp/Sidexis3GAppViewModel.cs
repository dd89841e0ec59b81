/*
 * Serves as the view model for both the company and product logo contracts and exposes the
 * business model it is given. The constructor and the Model setter both reject null.
 */
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Infrastructure.Core;

namespace Evvovik.Presentation.Sidexis3GApp
{
    public class Sidexis3GAppViewModel : ViewModelBase, ICompanyLogoViewModel, IProductLogoViewModel
    {
        private ISidexis3GAppModel   _model;

        public Sidexis3GAppViewModel(ISidexis3GAppModel model)
        {
            Assertion.NotNull(model, () => model);
            Model = model;
        }

        public ISidexis3GAppModel Model
        {
            get { return _model;}
            set
            {
                Assertion.NotNull(value, () => value);

                _model = value;
                // Raised on every set, even when the same instance is assigned again, because no
                // comparison is made first.
                RaisePropertyChanged<ISidexis3GAppModel>(() => Model);
            }
        }
    }
}
