/*
 * Adapts a plain action into an overlay command widget that can always execute and is ready for
 * any context. The constructor gives each instance a fresh GUID string as its id.
 */
using System;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Shell.Widgets.CommandWidgets;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class WrappingIconWidgetModel : CommandWidgetModelBase<object>
    {
        private readonly Action _execute;

        public WrappingIconWidgetModel(Action execute) : base(Guid.NewGuid().ToString("D"), new WidgetCategoryModel {Type = WidgetCategories.Overlay})
        {
            _execute = execute;
        }

        protected override bool CanExecuteCommand()
        {
            return true;
        }

        protected override void ExecuteCommand()
        {
            _execute();
        }

        public override bool IsReadyForContext(object context)
        {
            return true;
        }
    }
}
