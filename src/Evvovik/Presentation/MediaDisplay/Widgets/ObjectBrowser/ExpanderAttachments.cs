/*
 * Declares an attached bool property, IsExpandable, that any DependencyObject can carry, with
 * static getter and setter wrappers around GetValue and SetValue. Elements that never set it read
 * true.
 */
using System.Windows;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser
{
    public class ExpanderAttachments
    {
        #region attached properties

        public static readonly DependencyProperty IsExpandableProperty =
            DependencyProperty.RegisterAttached(
                "IsExpandable",
                typeof(bool),
                typeof(ExpanderAttachments),
                // Configure default value to be true, if none is explicitly assigned (default value = false)
                new UIPropertyMetadata(true));

        #endregion

        #region constructors and destructors 

        /// <summary>
        /// The private constructor stops instances from being made, so the class is used only
        /// through its static members.
        /// </summary>
        private ExpanderAttachments()
        {
        }

        #endregion

        #region public functions

        // attached property getter/setters

        public static bool GetIsExpandable(DependencyObject obj)
        {
            // The unboxing cast cannot fail on an unset property, because the registered default
            // is a bool.
            return (bool)obj.GetValue(IsExpandableProperty);
        }

        public static void SetIsExpandable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsExpandableProperty, value); 
        }

        #endregion
    }
}
