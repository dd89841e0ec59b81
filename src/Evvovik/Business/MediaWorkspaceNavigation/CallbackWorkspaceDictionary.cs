/*
 * Keeps workspace models by key and, for each one, a caller-supplied handler that runs only when
 * that model raises PropertyChanged for "Media". Set stores the model, records its handler keyed
 * by the model object and subscribes through a weak event handler. The shared private callback
 * later looks the sender up in that record to find which handler to run. Remove and Set keep both
 * dictionaries in step, and enumeration yields only the key/model pairs.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Weak;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
    public class CallbackWorkspaceDictionary<TKey> : IEnumerable<KeyValuePair<TKey, IMediaWorkspaceModel>>
    {
        public delegate void MediaCollectionChangedEventHandler(IMediaWorkspaceModel sender, PropertyChangedEventArgs args);

        private readonly IDictionary<TKey, IMediaWorkspaceModel> _workspaces;
        /// <summary>
        /// Keyed by the model instance rather than by TKey, because the PropertyChanged callback
        /// only receives the sender; the tuple carries the model back out as the handler's sender
        /// argument.
        /// </summary>
        private readonly IDictionary<object, System.Tuple<IMediaWorkspaceModel, MediaCollectionChangedEventHandler>> _callbacks;

        public CallbackWorkspaceDictionary()
        {
            _workspaces = new Dictionary<TKey, IMediaWorkspaceModel>();
            _callbacks = new Dictionary<object, System.Tuple<IMediaWorkspaceModel, MediaCollectionChangedEventHandler>>();
        }

        public IMediaWorkspaceModel this[TKey key]
        {
            get
            {
                return _workspaces[key];
            }
        }

        public void Set(TKey key, IMediaWorkspaceModel value, MediaCollectionChangedEventHandler callback)
        {
            //Mainly for weakeventhandler unsubscribing
            Remove(key);

            _workspaces[key] = value;

            _callbacks[value] = System.Tuple.Create(value, callback);
            // The weak wrapper forwards PropertyChanged to the shared private callback, and the
            // second delegate is what the wrapper is given to detach itself from
            // value.PropertyChanged.
            value.PropertyChanged += new PropertyChangedEventHandler(WeakEventHandler<CallbackWorkspaceDictionary<TKey>, PropertyChangedEventArgs>.Create(
                new System.EventHandler<PropertyChangedEventArgs>(MediaCollectionChangedCallback),
                wh => value.PropertyChanged -= new PropertyChangedEventHandler(wh.Handler)).Handler);
        }

        public void Remove(TKey key)
        {
            if (_workspaces.ContainsKey(key))
            {
                _workspaces[key].PropertyChanged -= new PropertyChangedEventHandler(WeakEventHandler<CallbackWorkspaceDictionary<TKey>, PropertyChangedEventArgs>.Create(
                    new System.EventHandler<PropertyChangedEventArgs>(MediaCollectionChangedCallback)).Handler);
                _callbacks.Remove(_workspaces[key]); 
            }
            _workspaces.Remove(key);
        }

        public bool ContainsKey(TKey key)
        {
            return _workspaces.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<TKey, IMediaWorkspaceModel>> GetEnumerator()
        {
            return _workspaces.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void MediaCollectionChangedCallback(object sender, PropertyChangedEventArgs e)
        {
            // Any other property change is ignored, so a model's handler fires only for Media
            // updates.
            if (e.PropertyName.Equals("Media"))
            {
                // The sender is the model that raised the event, which Set used as the key of its
                // callback record.
                var argument = _callbacks[sender];
                argument.Item2(argument.Item1, e);
            }
        }
    }
}
