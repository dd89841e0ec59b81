namespace VelnoLin.Fundamentals.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A text box for search terms: raises <see cref="Search"/> whenever its text changes, and
    /// carries the ghost text that its style shows while it is empty.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        public static readonly DependencyProperty GhostTextProperty =
            DependencyProperty.Register(nameof(GhostText), typeof(string), typeof(SearchTextBox), new PropertyMetadata(string.Empty));

        public static readonly RoutedEvent SearchEvent =
            EventManager.RegisterRoutedEvent(nameof(Search), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public string GhostText
        {
            get => (string)GetValue(GhostTextProperty);
            set => SetValue(GhostTextProperty, value);
        }

        public event RoutedEventHandler Search
        {
            add => AddHandler(SearchEvent, value);
            remove => RemoveHandler(SearchEvent, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            RaiseEvent(new RoutedEventArgs(SearchEvent, this));
        }
    }
}
