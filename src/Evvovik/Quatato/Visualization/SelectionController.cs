/*
 * Tracks which objects may be selected and which of those are selected. Both are held in WeakLists
 * and changes are reported through WeakEvents. An object must be registered as selectable before
 * it can be selected or deselected, and unregistering it deselects it first. In Single mode,
 * selecting an object replaces the previous selection. Both events are raised with a null sender
 * and the controller as the argument. Null arguments throw ArgumentNullException, and selecting or
 * deselecting an object that is not selectable throws ArgumentException.
 */
using VelnoLin.Infrastructure.Core.Weak;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
    public class SelectionController
    {
        public delegate void SelectionChangedHandler(SelectionController controller);
        public delegate void SelectionModeChangedHandler(SelectionController controller);

        public event SelectionModeChangedHandler SelectionModeChanged
        {
            add { _selectionModeChangedWeakEvent.AddHandler(value); }
            remove { _selectionModeChangedWeakEvent.RemoveHandler(value); }
        }

        public event SelectionChangedHandler SelectionChanged
        {
            add { _selectionChangedWeakEvent.AddHandler(value); }
            remove { _selectionChangedWeakEvent.RemoveHandler(value); }
        }

        public IEnumerable<object> SelectableObjects => m_SelectableObjects;

        /// <summary>
        /// Returns null when nothing is selected. In Multiple mode it is the first object in the
        /// selected list.
        /// </summary>
        public object SelectedObject => m_SelectedObjects.FirstOrDefault<object>();

        public IEnumerable<object> SelectedObjects => m_SelectedObjects;

        public SelectionMode SelectionMode
        {
            get { return m_SelectionMode; }
            set
            {
                if (m_SelectionMode == value)
                    return;

                // Example: with A, B and C selected, switching to Single takes A, clears the list
                // and reselects A. This raises SelectionChanged once, and then the count of 1 ends
                // the loop. The old mode is still in force during SelectObject, so it adds A
                // without clearing again. SelectionModeChanged is raised after SelectionChanged.
                if (value == SelectionMode.Single)
                {
                    while (m_SelectedObjects.Count > 1)
                    {
                        var firstSelected = m_SelectedObjects.First<object>();
                        m_SelectedObjects.Clear();
                        SelectObject(firstSelected);
                    }
                }

                m_SelectionMode = value;
                RaiseSelectionModeChangedEvent();
            }
        }

        public void AddObjectToSelectables(object domainObject)
        {
            if (domainObject == null)
                throw new System.ArgumentNullException();
            //Already Exists
            if (m_SelectableObjects.Contains(domainObject))
                return;
            m_SelectableObjects.Add(domainObject);
        }

        public void RemoveObjectFromSelectables(object domainObject)
        {
            if (domainObject == null)
                throw new System.ArgumentNullException();
            //Doesn't Exist
            if (!m_SelectableObjects.Contains(domainObject))
                return;
            // Deselection must come first because DeselectObject throws once the object is no
            // longer selectable. Doing it first also raises SelectionChanged if the object was
            // selected.
            DeselectObject(domainObject);
            m_SelectableObjects.Remove(domainObject);
        }

        public bool IsObjectSelectable(object domainObject)
        {
            if (domainObject == null)
                throw new System.ArgumentNullException();
            return m_SelectableObjects.Contains(domainObject);
        }

        public bool IsObjectSelected(object domainObject)
        {
            if (domainObject == null)
                throw new System.ArgumentNullException();
            return m_SelectedObjects.Contains(domainObject);
        }

        public void SelectObject(object domainObject)
        {
            if (domainObject == null)
                throw new System.ArgumentNullException();

            if (!m_SelectableObjects.Contains(domainObject))
                throw new System.ArgumentException("Trying to select an object that is not currently selectable.");

            //Already Selected
            if (m_SelectedObjects.Contains(domainObject))
                return;

            // The clear and the add raise only one SelectionChanged, so listeners never see an
            // empty selection in between.
            if (m_SelectionMode == SelectionMode.Single)
                m_SelectedObjects.Clear();

            m_SelectedObjects.Add(domainObject);
            RaiseSelectionChangedEvent();
        }

        public void DeselectObject(object domainObject)
        {
            if (domainObject == null)
                throw new System.ArgumentNullException();

            if (!m_SelectableObjects.Contains(domainObject))
                throw new System.ArgumentException("Trying to deselect an object that is not currently selectable.");

            //Not Currently Selected
            if (!m_SelectedObjects.Contains(domainObject))
                return;
            m_SelectedObjects.Remove(domainObject);
            RaiseSelectionChangedEvent();
        }

        /// <summary>
        /// A null argument throws from IsObjectSelected. A non-selectable object that is not
        /// selected throws from SelectObject.
        /// </summary>
        public void InvertObjectSelection(object domainObject)
        {
            if (IsObjectSelected(domainObject))
                DeselectObject(domainObject);
            else
                SelectObject(domainObject);
        }

        public void DeselectAll()
        {
            // SelectionChanged is raised even when nothing was selected.
            m_SelectedObjects.Clear();
            RaiseSelectionChangedEvent();
        }

        private void RaiseSelectionChangedEvent()
        {
            _selectionChangedWeakEvent.RaiseEvent(null, this);
        }

        private void RaiseSelectionModeChangedEvent()
        {
            _selectionModeChangedWeakEvent.RaiseEvent(null, this);
        }

        private readonly WeakEvent _selectionModeChangedWeakEvent = new WeakEvent();
        private readonly WeakEvent _selectionChangedWeakEvent = new WeakEvent();
        private readonly WeakList<object> m_SelectableObjects = new WeakList<object>();
        private readonly WeakList<object> m_SelectedObjects = new WeakList<object>();
        private SelectionMode m_SelectionMode;
    }
}
