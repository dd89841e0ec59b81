/*
 * Forwards the IClosable closing, closed and can-close calls to delegates given at construction.
 * It adds no state or call order of its own.
 */
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Types;
using System.Collections.Generic;

namespace VelnoLin.Tools
{
    /// <summary>
    /// IClosable handler class for deriving custom object close behaviors based on events.
    /// </summary>
    public class ClosableHandle : IClosable
    {
        public delegate IEnumerable<QueryObjection> QueryObjectionsDelegate();

        private static readonly System.Action EmptyAction = () => { };

        private readonly System.Action _onClosedAction;
        private readonly System.Action _onClosingAction;
        private readonly QueryObjectionsDelegate _queryObjectionsDelegate;

        public ClosableHandle(System.Action onClosingAction, System.Action onClosedAction, QueryObjectionsDelegate queryObjectionsDelegate)
        {
            // A null action falls back to the shared no-op, so OnClosing and OnClosed can invoke
            // without null checks.
            _onClosingAction = onClosingAction ?? EmptyAction;
            _onClosedAction = onClosedAction ?? EmptyAction;
            // The query delegate gets no fallback, so CanCloseQuery needs a non-null delegate.
            _queryObjectionsDelegate = queryObjectionsDelegate;
        }

        public void OnClosing()
        {
            _onClosingAction.Invoke();
        }

        public void OnClosed()
        {
            _onClosedAction.Invoke();
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _queryObjectionsDelegate();
        }
    }
}
