/*
 * Holds one settings category registration. The generic constructor checks its arguments and wraps
 * the typed save and load callbacks as UIElement-based delegates on the non-generic base, so
 * categories with different view types can be stored through one type. Each instance also gets an
 * increasing order number.
 */
namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;
    using System.Windows;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Runtime.Settings;

    /// <summary>
    ///     Non-generic base class to let the mechanism store/process this configuration class easier.
    /// </summary>
    public abstract class SettingsCategoryConfiguration
    {
        protected internal SettingsCategoryConfiguration() { }
        internal SettingsScope Scope { get; set; }
        internal string SettingsKey { get; set; }
        internal string DisplayName { get; set; }
        internal int OrderHint { get; set; }
        internal Func<ISettingsHostStub, UIElement> ViewFactory { get; set; }
        internal Action<UIElement> GetSettingsForStorage { get; set; }
        internal Action<UIElement> OnSettingsLoaded { get; set; }
    }

    /// <summary>
    ///     A class that represents a settings category configuration.
    /// </summary>
    public sealed class SettingsCategoryConfiguration<TView> : SettingsCategoryConfiguration
        where TView : UIElement
    {
        /// <summary>
        /// Each closed generic type has its own static field, so every TView keeps a separate
        /// counter that starts at 0.
        /// </summary>
        private static Int32 _globalOrderHint;

        public SettingsCategoryConfiguration(SettingsScope scope, string settingsKey, string displayName, Func<ISettingsHostStub, TView> viewFactory, Action<TView> onSettingsSaving, Action<TView> onSettingsLoaded)
        {
            Assertion.NotNullOrWhiteSpace(settingsKey, ()=>settingsKey);
            Assertion.NotNullOrWhiteSpace(displayName, ()=>displayName);
            Assertion.NotNull(viewFactory, ()=>viewFactory);
            Assertion.NotNull(onSettingsSaving, ()=>onSettingsSaving);
            Assertion.NotNull(onSettingsLoaded, ()=>onSettingsLoaded);

            // The casts run only when these delegates are invoked. A view of another type fails
            // with InvalidCastException at that call, not during construction.
            GetSettingsForStorage = view => onSettingsSaving((TView)view);
            OnSettingsLoaded = view => onSettingsLoaded((TView)view);
            
            Scope = scope;
            SettingsKey = settingsKey;
            DisplayName = displayName;
            // Post-increment hands out the current value. For a given TView, the first instance
            // gets 0, the second gets 1, and so on.
            OrderHint = _globalOrderHint++;
            ViewFactory = viewFactory;
        }
    }
}
