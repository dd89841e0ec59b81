/*
 * Runs a widget command only when the widget's current Context is usable: both entry points check
 * IsReadyForContext first, then hand off to the abstract hooks that derived widgets implement.
 * Readiness means a non-null context that is an instance of at least one type in
 * AcceptableContextTypes.
 */
using System;
using System.Linq;

using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.CommandWidgets;

public abstract class CommandWidgetModelBase<TContext> : WidgetModelBase<TContext>, ICommandWidgetModel<TContext>
{
    #region [ Fields ]

    private Action _updateWidgetCommand;

    #endregion

    #region [ Properties ]

    /// <summary>
    /// Stored callback that derived widgets invoke after their state changes; it may be unset, so
    /// callers must allow for null.
    /// </summary>
    public Action UpdateWidgetCommand
    {
        get => _updateWidgetCommand;
        set
        {
            _updateWidgetCommand = value;
        }
    }

    #endregion

    #region [ CTor ]

    protected CommandWidgetModelBase(string id, WidgetCategoryModel category)
        : base(id, category)
    {
    }

    #endregion

    #region [ Methods ]

    public bool CanExcecute()
    {
        // Because of this guard, CanExecuteCommand only ever sees a non-null context of an
        // accepted type.
        if (!IsReadyForContext(Context))
            return false;

        return CanExecuteCommand();
    }

    protected abstract bool CanExecuteCommand();

    public void Excecute()
    {
        // When the context is not ready, nothing runs and the caller gets no signal that the
        // command was skipped.
        if (!IsReadyForContext(Context))
            return;

        ExecuteCommand();
    }

    protected abstract void ExecuteCommand();

    public override void Reset()
    {
        // Resets to default, which is null for reference contexts, so IsReadyForContext then
        // returns false and the command is disabled.
        Context = default;
    }

    public override bool IsReadyForContext(TContext context)
    {
        // For example, a null context gives false. A context implementing a listed type gives
        // true. An empty AcceptableContextTypes rejects every context.
        return context is not null && AcceptableContextTypes.Any(type => type.IsInstanceOfType(context));
    }

    #endregion
}
