/*
 * Tracks a set of selectable objects and, among them, the selected ones, both kept in WeakList
 * collections, and raises WeakEvent-backed events when the selection or the selection mode
 * changes. An object must first be registered through AddObjectToSelectables, since SelectObject
 * and DeselectObject throw ArgumentException for anything else. In Single mode a new selection
 * replaces the old one, and switching into Single trims an existing multi-selection to its first
 * element. Every public method that takes an object throws ArgumentNullException on null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Infrastructure.Core.Weak;

namespace VelnoLin.Presentation.Model.Selection
{
    public class SelectionController
    {
        #region Delegates

        public delegate void SelectionChangedHandler(SelectionController controller);
        public delegate void SelectionModeChangedHandler(SelectionController controller);

        #endregion

        #region Attribute

        private readonly WeakEvent _selectionModeChangedWeakEvent;
        private readonly WeakEvent _selectionChangedWeakEvent;

        private readonly WeakList<object> m_SelectableObjects;
        private readonly WeakList<object> m_SelectedObjects;
        /// <summary>
        /// Not set by the constructor, so it starts at SelectionMode's default value.
        /// </summary>
        private SelectionMode m_SelectionMode;

        #endregion

        #region Events

        public event SelectionChangedHandler SelectionChanged
        {
            add { _selectionChangedWeakEvent.AddHandler(value); }
            remove { _selectionChangedWeakEvent.RemoveHandler(value); }
        }

        public event SelectionModeChangedHandler SelectionModeChanged
        {
            add { _selectionModeChangedWeakEvent.AddHandler(value); }
            remove { _selectionModeChangedWeakEvent.RemoveHandler(value); }
        }

        #endregion

        #region Properties

        public IEnumerable<object> SelectableObjects
        {
            get { return m_SelectableObjects; }
        }

        public object SelectedObject
        {
            // The first selected object, or null when nothing is selected.
            get { return m_SelectedObjects.FirstOrDefault(); }
        }

        public IEnumerable<object> SelectedObjects
        {
            get { return m_SelectedObjects; }
        }

        public SelectionMode SelectionMode
        {
            get
            {
                return m_SelectionMode;
            }

            set
            {
                // Setting the current mode again raises no event.
                if (m_SelectionMode == value) return;

                if (value == SelectionMode.Single)
                {
                    // The mode field still holds the old mode here, so SelectObject adds without
                    // clearing again. Selected [A, B, C] becomes [A], raising SelectionChanged
                    // once, then SelectionModeChanged below.
                    if(m_SelectedObjects.Count > 1)
                    {
                        var singleObject = m_SelectedObjects.First();
                        m_SelectedObjects.Clear();
                        SelectObject(singleObject);
                    }
                }

                m_SelectionMode = value;

                RaiseSelectionModeChangedEvent();
            }
        }

        #endregion

        #region Methods

        #region Selectable

        public void AddObjectToSelectables(object domainObject)
        {
            if (domainObject == null) throw new ArgumentNullException();
            // Registering the same object twice is ignored.
            if (m_SelectableObjects.Contains(domainObject)) return;

            m_SelectableObjects.Add(domainObject);
        }

        public void RemoveObjectFromSelectables(object domainObject)
        {
            if (domainObject == null) throw new ArgumentNullException();
            if (!m_SelectableObjects.Contains(domainObject)) return;

            // The object is deselected before it is unregistered, because DeselectObject throws
            // for objects that are no longer selectable.
            DeselectObject(domainObject);
            m_SelectableObjects.Remove(domainObject);
        }

        public bool IsObjectSelectable(object domainObject)
        {
            if (domainObject == null) throw new ArgumentNullException();

            return m_SelectableObjects.Contains(domainObject);
        }

        #endregion

        #region Selection

        public bool IsObjectSelected(object domainObject)
        {
            if (domainObject == null) throw new ArgumentNullException();

            return m_SelectedObjects.Contains(domainObject);
        }

        public void SelectObject(object domainObject)
        {
            if (domainObject == null) throw new ArgumentNullException();
            // Selection is limited to registered objects.
            if (!m_SelectableObjects.Contains(domainObject)) throw new ArgumentException("Trying to select an object that is not currently selectable.");
            // Reselecting an already selected object is a no-op and raises no event.
            if (m_SelectedObjects.Contains(domainObject)) return;

            if(m_SelectionMode == SelectionMode.Single)
            {
                // Single mode replaces the previous selection; the clear and the add are reported
                // as one change.
                m_SelectedObjects.Clear();
            }

            m_SelectedObjects.Add(domainObject);

            RaiseSelectionChangedEvent();
        }

        public void DeselectObject(object domainObject)
        {
            if (domainObject == null) throw new ArgumentNullException();
            if (!m_SelectableObjects.Contains(domainObject)) throw new ArgumentException("Trying to deselect an object that is not currently selectable.");
            // Deselecting an unselected but selectable object raises no event.
            if (!m_SelectedObjects.Contains(domainObject)) return;

            m_SelectedObjects.Remove(domainObject);

            RaiseSelectionChangedEvent();
        }

        /// <summary>
        /// A null argument throws from IsObjectSelected, and an unregistered object throws
        /// ArgumentException from SelectObject.
        /// </summary>
        public void InvertObjectSelection(object domainObject)
        {
            if (IsObjectSelected(domainObject))
            {
                DeselectObject(domainObject);
            }
            else
            {
                SelectObject(domainObject);
            }
        }

        public void DeselectAll()
        {
            // The event is raised even when the selection was already empty.
            m_SelectedObjects.Clear();

            RaiseSelectionChangedEvent();
        }

        #endregion

        private void RaiseSelectionChangedEvent()
        {
            _selectionChangedWeakEvent.RaiseEvent(null, this);
        }

        private void RaiseSelectionModeChangedEvent()
        {
            _selectionModeChangedWeakEvent.RaiseEvent(null, this);
        }

        #endregion

        /// <summary>
        /// Both collections start empty and both events start with no handlers.
        /// </summary>
        public SelectionController()
        {
            _selectionModeChangedWeakEvent = new WeakEvent();
            _selectionChangedWeakEvent = new WeakEvent();
            
            m_SelectableObjects = new WeakList<object>();
            m_SelectedObjects = new WeakList<object>();
        }

    }
}
