using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// General base class for any user action that can be undone and redone
    /// </summary>
    public abstract class ActionBase
    {
        #region CTor
        #endregion
        #region Members

        private Actions.ActionStackType m_stackType;

        #endregion

        #region Properties

        /// <summary>
        /// Get or Set stack type of action
        /// </summary>
        public Actions.ActionStackType StackType
        {
            get
            {
                return m_stackType;
            }
            set
            {
                m_stackType = value;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Execute task and add to undo-stack if it is last action in 
        /// series of actions. Normal action like "print" should call
        /// this method.
        /// </summary>
        public void Do()
        {
            // OnDo runs before the action is offered to its stack, so an exception in OnDo leaves
            // the history unchanged.
            OnDo();
            // The action is recorded only if an undo point was set on that stack; otherwise it
            // runs but cannot be undone.
            Actions.HandleDone(this, m_stackType);
        }

        /// <summary>
        /// Reset action to last undone state. Method is called by the undo/redo framework,
        /// normal task should not need to call this.
        /// </summary>
        internal void Redo()
        {
            // Called when the action moves from the redo stack back onto the undo stack.
            OnRedo();
        }

        /// <summary>
        /// Undo action to last done state. Method is called by the undo/redo framework,
        /// normal task should not need to call this.
        /// </summary>
        internal void Undo()
        {
            // Called when the action moves from the undo stack onto the redo stack.
            OnUndo();
        }

        /// <summary>
        /// Abstract method to set action to done state.
        /// </summary>
        protected abstract void OnDo();
        /// <summary>
        /// Abstract method to set action to redone state
        /// </summary>
        protected abstract void OnRedo();
        /// <summary>
        /// Abstract method to set action to undone state
        /// </summary>
        protected abstract void OnUndo();

        #endregion
    }

    /// <summary>
    /// Provides the undo/redo functionality
    /// </summary>
    public class Actions
    {
        /// <summary>
        /// Each value gets its own independent pair of undo and redo stacks, so navigation history
        /// never mixes with edit history.
        /// </summary>
        public enum ActionStackType
        {
            Undo,
            Navigate
        }
        /// <summary>
        /// Amount of undo steps
        /// </summary>
        static private int m_iUndoSteps = 10;


        #region Members
        private Deque<ActionBase> m_redoStack = new Deque<ActionBase>();
        private Deque<ActionBase> m_undoStack = new Deque<ActionBase>();
        #endregion

        /// <summary>
        /// Shared by all callers and filled lazily by GetInstance; there is no locking, so access
        /// is expected from one thread.
        /// </summary>
        static private Dictionary<ActionStackType, Actions> m_stacks = new Dictionary<ActionStackType, Actions>();

        private Actions() { }

        #region Methods


        /// <summary>
        /// Creates both stacks up front and applies the default limit of 10 to each undo stack.
        /// </summary>
        static Actions()
        {
            SetUndoSteps(m_iUndoSteps);
        }


        public static bool CanNavigateBackward()
        {
            return GetInstance(ActionStackType.Navigate).m_undoStack.Count > 0;
        }

        public static bool CanNavigateForward()
        {
            return GetInstance(ActionStackType.Navigate).m_redoStack.Count > 0;
        }

        /// <summary>
        /// Returns true if last action can be re-done,
        /// false otherwise.
        /// </summary>
        static public bool CanRedo()
        {
            return GetInstance(ActionStackType.Undo).m_redoStack.Count > 0;
        }

        /// <summary>
        /// Returns true if last action can be undone,
        /// false otherwise.
        /// </summary>
        static public bool CanUndo()
        {
            return GetInstance(ActionStackType.Undo).m_undoStack.Count > 0;
        }

        /// <summary>
        /// Returns the max. size of the undo stack.
        /// </summary>
        static public int GetUndoSteps()
        {
            return m_iUndoSteps;
        }

        /// <summary>
        /// Navigate last action.
        /// </summary>
        static public void NavigateBackward()
        {
            GetInstance(ActionStackType.Navigate)._UndoLast();
        }

        /// <summary>
        /// Navigate last undone action.
        /// </summary>
        static public void NavigateForward()
        {
            GetInstance(ActionStackType.Navigate)._RedoLast();
        }

        /// <summary>
        /// Redo last undone action.
        /// </summary>
        static public void Redo()
        {
            GetInstance(ActionStackType.Undo)._RedoLast();
        }

        /// <summary>
        /// Set a new "Back-Point" for the next actions.
        /// </summary>
        static public void SetNavigateBackPoint()
        {
            GetInstance(ActionStackType.Navigate).SetUndoPointInternal();
        }

        /// <summary>
        /// Set a new "undo-point" for the next action.
        /// </summary>
        /// <remarks>
        /// After calling SetUndoPoint the next action can be undone
        /// to this point.
        /// </remarks>
        static public void SetUndoPoint()
        {
            GetInstance(ActionStackType.Undo).SetUndoPointInternal();
        }

        /// <summary>
        /// Set the number of undo steps.
        /// </summary>
        static public void SetUndoSteps(int iUndoSteps)
        {
            m_iUndoSteps = iUndoSteps;
            // Only the undo stacks are capped; the redo stacks are left unbounded.
            GetInstance(ActionStackType.Undo).m_undoStack.SetMaxSize(iUndoSteps);
            GetInstance(ActionStackType.Navigate).m_undoStack.SetMaxSize(iUndoSteps);
        }

        /// <summary>
        /// Undo last action.
        /// </summary>
        static public void Undo()
        {
            GetInstance(ActionStackType.Undo)._UndoLast();
        }
        #endregion

        #region Private Utilites

        protected void SetUndoPointInternal()
        {
            // Arms the stack for exactly one following Do call; further calls before that Do have
            // no extra effect.
            m_UndoPointActive = true;
        }

        /// <summary>
        /// Protected method which is called by a single action
        /// when it's finished. This method will add the action
        /// to the undo-stack if an undo point has been set.
        /// </summary>
        protected void _HandleDone(ActionBase action)
        {
            if (m_UndoPointActive == true)
            {
                // Clearing the flag first means later actions without a new undo point are not
                // recorded.
                m_UndoPointActive = false; // Only one action per undo point
                m_undoStack.Push(action);
                // A newly recorded action invalidates the redo history, as in the usual undo
                // model.
                m_redoStack.Clear();
            }
        }
        private bool m_UndoPointActive = false;
        /// <summary>
        /// Reset the last undone action.
        /// </summary>
        protected void _RedoLast()
        {
            // Redo with nothing to redo is a silent no-op rather than an error.
            if (m_redoStack.Count < 1) { return; }

            ActionBase ub = m_redoStack.Pop();
            ub.Redo();
            // Push may drop the oldest undo entry when the stack is already at its limit.
            m_undoStack.Push(ub);
        }

        /// <summary>
        /// Undo the last action
        /// </summary>
        protected void _UndoLast()
        {
            // Undo on an empty stack is a silent no-op.
            if (m_undoStack.Count < 1) { return; }

            ActionBase ub = m_undoStack.Pop();
            ub.Undo();
            m_redoStack.Push(ub);
        }

        #endregion

        internal static Actions GetInstance(ActionStackType stackType)
        {
            // Lazily creates one Actions instance per stack type; every later call returns the
            // same instance.
            if (!m_stacks.ContainsKey(stackType))
            {
                var action = new Actions();
                m_stacks[stackType] = action;
            }

            return m_stacks[stackType];
        }



        internal static void HandleDone(ActionBase action, ActionStackType stackType)
        {
            GetInstance(stackType)._HandleDone(action);
        }
    }
}
