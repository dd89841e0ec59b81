/*
 * Attaches to a WPF ContextMenu and, each time the menu opens, calls RefreshItems on the bound
 * ContextMenuConfig so that visual children, visibility, check state and enabled state are re-read
 * just before display.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    public class SynchronizedItemsBehavior : Behavior<System.Windows.Controls.ContextMenu>
    {
        /// <summary>
        /// A dependency property so the config can be bound in XAML; it defaults to null.
        /// </summary>
        public static readonly DependencyProperty FenterixContextMenuConfigProperty = DependencyProperty
            .Register(nameof(FenterixContextMenuConfig),
                typeof(ContextMenuConfig),
                typeof(SynchronizedItemsBehavior),
                new PropertyMetadata(default(ContextMenuConfig)));

        public ContextMenuConfig FenterixContextMenuConfig
        {
            get => (ContextMenuConfig)GetValue(FenterixContextMenuConfigProperty);
            set => SetValue(FenterixContextMenuConfigProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.Opened += (s, e) =>
            {
                // Requires FenterixContextMenuConfig to be set before the menu first opens.
                FenterixContextMenuConfig.RefreshItems();
            };
        }
    }
}
