/*
 * Contract for asking the user for text in a popup: RequestUserInput passes the old text and an
 * opaque context, registered listeners get an InputTextInteractionFinishedEventHandler callback,
 * and OnCancel can only be assigned.
 */
using System;
using System.Windows;

namespace VelnoLin.Presentation.Common.Contracts.Text
{
    public interface ITextInputProvider
    {
        string PopupCaption
        {
            get;
            set;
        }

        string Text
        {
            get;
            set;
        }
        
        Action OnCancel
        {
            set;
        }

        void RegisterInputTextInteractionFinishedListener(InputTextInteractionFinishedEventHandler inputTextInteractionFinishedListener);

        void RequestUserInput(string oldText, object context);
    }
}
