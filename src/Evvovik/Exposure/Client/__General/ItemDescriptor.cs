/*
 * Typed wrappers over a non-generic ItemDescriptor base. They pass the item and data to the base
 * together with either a fixed name, description and icon, or the names of the properties to read
 * them from. Item and Data are re-exposed, cast to the generic types.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Evvovik.Exposure.Client.__General
{
    public class ItemDescriptor<TItem> : ItemDescriptor
    where TItem : class
    {
        public TItem Item => (TItem) base.Item;
        public ItemDescriptor(TItem item, object data, string name, string description, BitmapImage icon) 
            : base(item, data, name, description,icon)
        {}

        /// <summary>
        /// This overload casts the item to INotifyPropertyChanged, so an item that does not
        /// implement it throws InvalidCastException here.
        /// </summary>
        public ItemDescriptor(TItem item, object data, string namePropertyName, string descriptionPropertyName, string iconPropertyName)
            : base((INotifyPropertyChanged) item, data, namePropertyName, descriptionPropertyName,iconPropertyName)
        {}
    }

    public class ItemDescriptor<TItem, TData> : ItemDescriptor<TItem>
        where TItem : class
    {
        /// <summary>
        /// Hides the base Data with a TData-typed view of the same value.
        /// </summary>
        public TData Data => (TData) base.Data;
        public ItemDescriptor(TItem item, TData data, string name, string description, BitmapImage icon)
            : base(item, data, name, description, icon)
        { }

        public ItemDescriptor(TItem item, TData data, string namePropertyName, string descriptionPropertyName, string iconPropertyName)
            : base(item,data,namePropertyName, descriptionPropertyName, iconPropertyName)
        {}
    }
}
