/*
 * Adds the checked state of a toggle to the base command widget; execution and readiness rules are
 * unchanged.
 */
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    public abstract class ToggleCommandWidgetModelBase<TContext> : CommandWidgetModelBase<TContext>, IToggleCommandWidgetModel<TContext>
    {
        #region [ Properties ]

        /// <summary>
        /// Read-only here; each derived widget computes it from its context.
        /// </summary>
        public abstract bool IsChecked { get; }

        #endregion

        #region [ CTor ]

        protected ToggleCommandWidgetModelBase(string id, WidgetCategoryModel category) : base(id, category)
        {
        }

        #endregion
    }
}
