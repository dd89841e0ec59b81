using System;
using Microsoft.Practices.Prism.Regions;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Sort hint for dockable views, read by DockHostAdapter; it wraps Prism's attribute of the
    /// same name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewSortHintAttribute : Attribute
    {
        #region Constructors (1) 

        /// <summary>
        ///     Initializes a new instance of the <see cref="ViewSortHintAttribute"/> class.
        /// </summary>
        /// <param name="hint">The hint.</param>
        public ViewSortHintAttribute(string hint)
        {
            _viewSortHint = new Microsoft.Practices.Prism.Regions.ViewSortHintAttribute(hint);
        }

        #endregion Constructors 

        #region Properties

        private Microsoft.Practices.Prism.Regions.ViewSortHintAttribute _viewSortHint;
        #endregion Properties 

        /// <summary>
        /// Gets the Hint.
        /// </summary>
        /// <value>The hint.</value>
        public string Hint { get {return _viewSortHint.Hint; } }
    }
}
