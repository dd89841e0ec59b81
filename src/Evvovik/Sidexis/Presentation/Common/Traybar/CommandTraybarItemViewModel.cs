/*
 * Turns a traybar item model into bindable Command and Content values when Model is assigned. An
 * icon is wrapped in a uniformly stretched Image, and the model's content object is applied after
 * it, so when both exist the content wins. Tooltip values are read from the model on each access.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    public class CommandTraybarItemViewModel : ViewModelBase, ICommandTraybarItemViewModel
    {
        private ICommandTraybarItemModel _model;
        private object _content;
        private ICommand _command;

        public ICommandTraybarItemModel Model
        {
            get { return _model; }
            set
            {
                // Reference comparison: reassigning the same model does nothing, so Command and
                // Content are not rebuilt.
                if (_model == value)
                    return;

                // The model must not be null, since the next line reads its Command.
                _model = value;

                Command = _model.Command;

                // Apply icon if present, then the content if present.
                _model.Icon.InvokeOnInstanceIfNotNull(image =>
                {
                    var content = new Image { Source = image, Stretch = Stretch.Uniform };
                    
                    return Content = content;
                });

                _model.Content.InvokeOnInstanceIfNotNull(content => Content = content);
            }
        }

        /// <summary>
        /// The Model setter raises no property change for this or for IsTooltipEnabled.
        /// </summary>
        public string TooltipText { get { return _model.TooltipText; } }

        public bool IsTooltipEnabled { get { return TooltipText.IsNotNullOrEmpty(); } }

        public ICommand Command
        {
            get { return _command; }
            private set { CompareSetRaiseProperty(ref _command, value, () => Command); }
        }

        public object Content
        {
            get { return _content; }
            private set { CompareSetRaiseProperty(ref _content, value, () => Content); }
        }
    }
}
