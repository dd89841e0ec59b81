/*
 * Defines a headered content control that registers a CloseCommand dependency property and a
 * default style keyed by its own type. When its template is applied, it looks up three named parts
 * and stores them in private fields. If a part is missing or of the wrong type, a new, unattached
 * presenter or button is stored instead. So the fields are null before the first template is
 * applied and non-null after it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Shell.Indication
{
    [TemplatePart(Name = "PART_ContentContainer", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_HeaderContainer", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
    public class IndicatorPopupChrome : HeaderedContentControl
    {
        public static readonly DependencyProperty CloseCommandProperty;
        private ContentPresenter headerContainer;
        private ContentPresenter contentContainer;
        private ButtonBase closeButton;

        static IndicatorPopupChrome()
        {
            // The null callback means changes to CloseCommand run no handler in this class, and
            // the property's default value is null.
            CloseCommandProperty = DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(IndicatorPopupChrome), new PropertyMetadata((PropertyChangedCallback)null));
            // Makes WPF look for this control's default style in theme resources under a key equal
            // to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IndicatorPopupChrome), new FrameworkPropertyMetadata(typeof(IndicatorPopupChrome)));
        }

        public ICommand CloseCommand
        {
            get
            {
                return (ICommand)GetValue(CloseCommandProperty);
            }
            set
            {
                SetValue(CloseCommandProperty, value);
            }
        }

        private ContentPresenter HeaderContainer
        {
            get
            {
                return headerContainer;
            }
            set
            {
                headerContainer = value;
            }
        }

        private ContentPresenter ContentContainer
        {
            get
            {
                return contentContainer;
            }
            set
            {
                contentContainer = value;
            }
        }

        private ButtonBase CloseButton
        {
            get
            {
                return closeButton;
            }
            set
            {
                closeButton = value;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Because of the as-cast, a part of the wrong type counts as missing, and the fallback
            // objects are not added to the visual tree here.
            HeaderContainer = GetTemplateChild("PART_HeaderContainer") as ContentPresenter ?? new ContentPresenter();
            ContentContainer = GetTemplateChild("PART_ContentContainer") as ContentPresenter ?? new ContentPresenter();
            CloseButton = GetTemplateChild("PART_CloseButton") as ButtonBase ?? new Button();
        }
    }
}
