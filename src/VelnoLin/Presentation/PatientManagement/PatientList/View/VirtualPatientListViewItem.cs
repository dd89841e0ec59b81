/*
 * A virtualized patient list row that wraps an IPatientModel the owning sliding-cache collection
 * realizes on demand. Each patient field is exposed as a nullable pass-through, so it reads null
 * until Value is realized. NotifyUpdate then raises change notifications for those fields so bound
 * cells refresh.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Virtualization;
using System;
using System.Linq;
using System.Reflection;
using static IEnumerableExtensions;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    public class VirtualPatientListViewItem : VirtualItem<IPatientModel>
    {
        /// <summary>
        /// These names are gathered once by reflection. DeclaredOnly leaves out base-class
        /// properties, and any public instance property added to this class is notified
        /// automatically.
        /// </summary>
        private static readonly string[] FORWARDER_PROPERTIES = typeof(VirtualPatientListViewItem).GetProperties(
                BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public).Select(prop => prop.Name).
                ToArray();

        public VirtualPatientListViewItem(VirtualizedSlidingCacheCollection<IPatientModel> owner, int index, RealizerDelegate realizerDelegate) :
                base(owner, index, realizerDelegate)
        {
        }

        public Guid? Guid => (Value)?.Guid;

        public string FirstName => Value?.FirstName;

        public string LastName => Value?.LastName;

        public string CardId => Value?.CardId;

        public DateTime? BirthDate => Value?.BirthDate;

        public DateTime? LatestMediaDate => Value?.LatestMediaDate;

        /// <summary>
        /// This is nullable so an unrealized row reports null rather than false.
        /// </summary>
        public bool? IsDeleted => Value?.IsDeleted;

        public override void NotifyUpdate()
        {
            base.NotifyUpdate();
            // This runs after the base notification and raises PropertyChanged for each forwarded
            // property name.
            FORWARDER_PROPERTIES.ForEach(NotifyPropertyChanged);
        }

        /// <summary>
        /// This static method fits the item factory shape the collection uses to create rows for
        /// each index.
        /// </summary>
        public static VirtualItem<IPatientModel> VirtualItemFactory(VirtualizedSlidingCacheCollection<IPatientModel> owner, int index,
                RealizerDelegate realizerDelegate) => new VirtualPatientListViewItem(owner, index, realizerDelegate);
    }
}
