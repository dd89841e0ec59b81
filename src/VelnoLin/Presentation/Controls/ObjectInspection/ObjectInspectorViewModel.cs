/*
 * Builds the root of an object inspection tree: the constructor creates the node collection, then
 * fills it with one node for the given instance, wrapping null first.
 */
using System.Collections.ObjectModel;

namespace VelnoLin.Presentation.Controls.ObjectInspection
{
    public class ObjectInspectorViewModel
    {
        public ObjectInspectorViewModel(object instance)
        {
            // Must be created before UpdateInstance, which clears and adds to it.
            Nodes = new ObservableCollection<InspectionNodeViewModel>();
            UpdateInstance(instance);
        }


        #region Public Properties

        public ObservableCollection<InspectionNodeViewModel> Nodes
        {
            get;
            private set;
        }
        #endregion


        #region Private Methods

        void UpdateInstance(object instance)
        {
            Nodes.Clear();
            // GetType on the next line throws on a null reference, so a null instance is wrapped
            // here first.
            instance = NullReference.WrapIfNecessary(instance);
            var newNode = new InspectionNodeViewModel(instance, string.Empty, instance.GetType());
            Nodes.Add(newNode);
        }

        #endregion
    }

}
