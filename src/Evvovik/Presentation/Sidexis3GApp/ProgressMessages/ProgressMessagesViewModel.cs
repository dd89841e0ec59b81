using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Common;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.ProgressMessages;

namespace Evvovik.Presentation.Sidexis3GApp.ProgressMessages
{
    /// <summary>
    /// View model of the progress messages: a copy of the model's running progresses, taken anew whenever the model
    /// reports a change.
    /// </summary>
    public class ProgressMessagesViewModel : ViewModelBase<IProgressMessagesModel>, IProgressMessagesViewModel
    {
        public IList<IProgressModel> Progresses => Model?.GetCurrentProgressesCopy() ?? new List<IProgressModel>();

        protected override void ModelChanged(IProgressMessagesModel oldModel, IProgressMessagesModel newModel)
        {
            if (oldModel != null)
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            if (newModel != null)
                newModel.PropertyChanged += OnModelPropertyChanged;
            RaisePropertyChanged(() => Progresses);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => Progresses);
        }
    }
}
