/*
 * Holds a button's caption and the command it runs, both set once in the constructor.
 */
#region using

using VelnoLin.Presentation.Common.Contracts;

#endregion

namespace Evvovik.Exposure.Client.ViewModels
{
    public class ButtonViewModel
    {
        public string Text { get; private set; }
        public IFenterixUICommand Command { get; private set; }

        public ButtonViewModel(string text, IFenterixUICommand command)
        {
            Text = text;
            Command = command;
        }
    }
}
