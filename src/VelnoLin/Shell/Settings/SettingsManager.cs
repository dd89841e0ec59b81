/*
 * Keeps a registry of settings sections in a dictionary keyed by a unique string, creating each
 * section at most once and handing back the existing one when the key repeats. Each new section is
 * stored first and then announced through the SectionRegistered event, so a handler can already
 * find it through GetSection or Sections. Sections returns a fresh snapshot sorted by each
 * section's order hint. The second namespace exposes a single shared application-settings instance
 * through Default.
 */
namespace VelnoLin.Shell.Settings {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows.Media;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Shell.Contracts.Settings;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    
    
    public class SettingsManager : ISettingsManager {
        
        /// <summary>
        /// Keys use the default string comparer, so they are case-sensitive: "General" and
        /// "general" are two separate sections.
        /// </summary>
        private IDictionary<string, ISection> _sections;
        
        /// <summary>
        /// Handed only to sections built from an icon URI; sections built from an ImageSource never
        /// receive it.
        /// </summary>
        private IUIDispatcherContext _uiDispatcherContext;
        
        /// <summary>
        /// Backing delegate for SectionRegistered; it is null while nobody is subscribed.
        /// </summary>
        private EventHandler<SectionEventArgs> SectionRegisteredEvent;
        
        public SettingsManager(IUIDispatcherContext uiDispatcherContext) {
            this._sections = new Dictionary<string, ISection>();
            this._uiDispatcherContext = uiDispatcherContext;
        }
        
        public event System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs> SectionRegistered {
            add {
                System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs> SectionRegisteredHandler_oldValue;
                System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs> SectionRegisteredHandler_tempValue;
                SectionRegisteredHandler_oldValue = this.SectionRegisteredEvent;
                // Builds the combined delegate from the value just read, then swaps it in only if
                // the field still holds that value; if another thread changed the field in
                // between, the loop retries with the newer value, so concurrent subscriptions are
                // not lost.
                do {
                    SectionRegisteredHandler_tempValue = SectionRegisteredHandler_oldValue;
                    System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs> SectionRegisteredHandler_combined = ((System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs>)(System.Delegate.Combine(SectionRegisteredHandler_tempValue, value)));
                    SectionRegisteredHandler_oldValue = System.Threading.Interlocked.CompareExchange(ref this.SectionRegisteredEvent, SectionRegisteredHandler_combined, SectionRegisteredHandler_tempValue);
                }
                while ((SectionRegisteredHandler_oldValue != SectionRegisteredHandler_tempValue));
            }
            remove {
                System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs> SectionRegisteredHandler_oldValue;
                System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs> SectionRegisteredHandler_tempValue;
                SectionRegisteredHandler_oldValue = this.SectionRegisteredEvent;
                do {
                    SectionRegisteredHandler_tempValue = SectionRegisteredHandler_oldValue;
                    // Delegate.Remove takes out only the last matching entry, so a handler
                    // subscribed twice stays subscribed once; removing a handler that was never
                    // added leaves the list unchanged.
                    System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs> SectionRegisteredHandler_removed = ((System.EventHandler<VelnoLin.Shell.Contracts.Settings.SectionEventArgs>)(System.Delegate.Remove(SectionRegisteredHandler_tempValue, value)));
                    SectionRegisteredHandler_oldValue = System.Threading.Interlocked.CompareExchange(ref this.SectionRegisteredEvent, SectionRegisteredHandler_removed, SectionRegisteredHandler_tempValue);
                }
                while ((SectionRegisteredHandler_oldValue != SectionRegisteredHandler_tempValue));
            }
        }
        
        /// <summary>
        /// All registered sections.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ISection> Sections {
            get {
                // Each call sorts a new list, so later registrations never change a collection
                // already returned. For example, hints 20, 5 and 10 come back as 5, 10, 20;
                // OrderBy is stable, so equal hints keep the dictionary's enumeration order.
                return new ReadOnlyCollection<ISection>(_sections.Values.OrderBy(s => s.OrderHint).ToList());
            }
        }
        
        /// <summary>
        /// Create a new settings section and add it to the settings window.
        /// </summary>
        /// <param name="key">Unique key for identifying the section.</param>
        /// <param name="displayName">Name of the page.</param>
        /// <param name="title">Title of the page.</param>
        /// <param name="iconUri">Icon associated with the section.</param>
        /// <param name="orderHint">Hint indicating where the page should appear within the settings window.</param>
        /// <returns>Created settings section.</returns>
        public ISection CreateSection(string key, string displayName, string title, Uri iconUri, int orderHint) {
            Assertion.NotNull(key, () => key);
            Assertion.NotNull(displayName, () => displayName);
            Assertion.NotNull(title, () => title);
            Assertion.NotNull(iconUri, () => iconUri);
            // A repeated key returns the first section unchanged and raises no event; the new
            // display name, title, icon and hint are ignored.
            if (_sections.ContainsKey(key)) {
                return _sections[key];
            }
            Section section = new Section(key, displayName, title, iconUri, orderHint, _uiDispatcherContext);
            _sections.Add(section.Key, section);
            // Handlers run synchronously on the calling thread after the section is stored, so
            // CreateSection returns only once every handler has finished.
            RaiseSettingsRegistered(section);
            return section;
        }
        
        /// <summary>
        /// Create a new settings section and add it to the settings window.
        /// </summary>
        /// <param name="key">Unique key for identifying the section.</param>
        /// <param name="displayName">Name of the page.</param>
        /// <param name="title">Title of the page.</param>
        /// <param name="icon">Icon associated with the section.</param>
        /// <param name="orderHint">Hint indicating where the page should appear within the settings window.</param>
        /// <returns>Created settings section.</returns>
        public ISection CreateSection(string key, string displayName, string title, ImageSource icon, int orderHint) {
            Assertion.NotNull(key, () => key);
            Assertion.NotNull(displayName, () => displayName);
            Assertion.NotNull(title, () => title);
            Assertion.NotNull(icon, () => icon);
            if (_sections.ContainsKey(key)) {
                return _sections[key];
            }
            // This overload uses the given image directly and builds the section without the
            // dispatcher context.
            Section section = new Section(key, displayName, title, icon, orderHint);
            _sections.Add(section.Key, section);
            RaiseSettingsRegistered(section);
            return section;
        }
        
        /// <summary>
        /// Get a settings section.
        /// </summary>
        /// <param name="key">Unique key used to identify the section.</param>
        /// <example>Retrieve an existing section with a given key.</example>
        public ISection GetSection(string key) {
            Assertion.NotNull(key, () => key);
            // Unlike CreateSection, an unknown key is not created on demand; the caller must
            // register the section first.
            if (_sections.ContainsKey(key)) {
                return _sections[key];
            }
            // The exception carries the missing key.
            throw new FenterixElementNotFoundException(key);
        }
        
        private void RaiseSettingsRegistered(ISection section) {
            // With no subscribers the section is still registered; only the notification is
            // skipped.
            if ((SectionRegisteredEvent != null)) {
                SectionRegisteredEvent(this, new SectionEventArgs(section));
            }
        }
    }
}
namespace VelnoLin.Shell.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once, when the type is first used; ApplicationSettingsBase.Synchronized wraps it
        /// so that property reads and writes made through Default are synchronized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Every caller shares this one instance, so a value changed through it is seen by all
        /// other users of Default.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
