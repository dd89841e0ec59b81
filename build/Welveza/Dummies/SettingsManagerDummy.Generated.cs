/*
 * Stands in for ISettingsManager in unit tests, holding only the dispatcher context passed to the
 * constructor, which GetSection hands to each section it builds. GetSection ignores its key and
 * returns a new section with fixed placeholder values, both CreateSection overloads throw,
 * Sections is never assigned here, and SectionRegistered is never raised.
 */
using System;
using System.Collections.ObjectModel;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace WELVEZA.Dummies
{
    /// <summary>
    /// Provides a fake Implementation of <see cref="ISettingsManager"/> for unittesting purposes.
    /// </summary>
    public class SettingsManagerDummy : ISettingsManager
    {
        /// <summary>
        /// Kept as given, with no null check, and used only when GetSection constructs a section.
        /// </summary>
        private IUIDispatcherContext _uiDispatcherContext;

        #region Constructor

        /// <summary>
        /// constructor of the dummy
        /// </summary>
        public SettingsManagerDummy(IUIDispatcherContext uiDispatcherContext)
        {
            _uiDispatcherContext = uiDispatcherContext;
        }

        #endregion

        #region Events

        /// <summary>
        /// ISettingsManager.SectionRegistered Event
        /// </summary>
#pragma warning disable CS0067
        public event EventHandler<SectionEventArgs> SectionRegistered;
#pragma warning restore CS0067

        #endregion

        #region Properties

        /// <summary>
        /// Nothing in this class sets it, so reading it yields null.
        /// </summary>
        public ReadOnlyCollection<ISection> Sections { get; private set; }

        #endregion

        #region Methods


        /// <summary>
        /// The ISettingsManager.CreateSection Method
        /// </summary>
        /// <returns>ISection</returns>
        public ISection CreateSection(string key, string displayName, string title, Uri iconUri, int orderHint)
        {
            // Tests must not reach either overload, because both throw NotImplementedException.
            throw new NotImplementedException();
        }

        /// <summary>
        /// The ISettingsManager.CreateSection Method
        /// </summary>
        /// <returns>ISection</returns>
        public ISection CreateSection(string key, string displayName, string title, System.Windows.Media.ImageSource icon,
            int orderHint)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Any key, including null, gives an equal-valued but separate instance, so two calls never
        /// return the same object.
        /// </summary>
        public ISection GetSection(string key)
        {
            return new VelnoLin.Shell.Settings.Section("DummyKey", "DummyName", "DummyTitle", new Uri("c:\\DummyUri"), 0,
                _uiDispatcherContext);
        }
        #endregion
    }
}
