using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    /// Stores values for IMediaFrameModels in the local execution context.
    /// </summary>
    internal class MediaFramePropertyStore
    {
        /// <summary>
        /// The container of storage values.
        /// </summary>
        private readonly List<PropertyStoreElement> _properties = new List<PropertyStoreElement>();

        /// <summary>
        /// Sets all storage values tied to the <paramref name="from" /> frame model
        /// to the <paramref name="to" /> frame model.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void TransferRemainingPropertyKey(IMediaFrameModel from, IMediaFrameModel to)
        {
            // Entries are matched by frame guid only, so every name stored under the old frame
            // moves; if the target frame already holds the same name, the later lookup returns
            // whichever entry comes first in the list.
            _properties
                .Where(it => it.MediaFrameGuid == from.Guid)
                .ForEach(it => it.ChangeFrameReference(to));
        }

        /// <summary>
        /// Stores the given <paramref name="value" /> in the local execution context using
        /// the given <paramref name="frame" /> and <paramref name="valueName" />.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="valueName"></param>
        /// <param name="value"></param>
        public void SaveRemainingProperty(IMediaFrameModel frame, string valueName, object value)
        {
            // Upsert: at most one element per frame guid and name is created here, so a second
            // save replaces the value instead of adding a duplicate.
            var propertyContainer = TryGetProperty(frame, valueName);
            if (propertyContainer != null)
                propertyContainer.PropertyValue = value;
            else
                _properties.Add(new PropertyStoreElement(frame, valueName, value));
        }

        /// <summary>
        /// Removes all storage values by the given <paramref name="valueName" />.
        /// </summary>
        /// <param name="valueName"></param>
        public void RemoveRemainingPropertiesByName(string valueName)
        {
            // Removes the name across all frames; a name that was never saved removes nothing.
            _properties.RemoveAll(e => e.PropertyName == valueName);
        }

        /// <summary>
        /// Removes all storage values.
        /// </summary>
        public void RemoveAllRemainingProperties()
        {
            _properties.Clear();
        }

        /// <summary>
        /// Returns a previously saved property value for the given arguments or the default of T if
        /// no mapping exists.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="frame"></param>
        /// <param name="valueName"></param>
        /// <returns></returns>
        public T GetRemainingProperty<T>(IMediaFrameModel frame, string valueName)
        {
            var propertyContainer = TryGetProperty(frame, valueName);
            // The cast is unchecked at save time, so asking for a type other than the stored
            // value's type throws InvalidCastException; a stored null yields default(T) for
            // reference types.
            return propertyContainer != null ? (T)propertyContainer.PropertyValue : default(T);
        }

        /// <summary>
        /// Returns a retained storage element or null if none was found.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="valueName"></param>
        /// <returns></returns>
        private PropertyStoreElement TryGetProperty(IMediaFrameModel frame, string valueName)
        {
            // Linear search; the first match wins, which matters only after a transfer has
            // produced two entries with the same guid and name.
            return _properties.FirstOrDefault(it => it.MediaFrameGuid == frame.Guid && it.PropertyName == valueName);
        }
    }

    /// <summary>
    /// A storage element identified by the guid of the owning frame and a name.
    /// </summary>
    internal class PropertyStoreElement
    {
        /// <summary>
        /// Initializes a new storage element by the given <paramref name="frame" />,
        /// <paramref name="propertyName" /> and value.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        public PropertyStoreElement(IMediaFrameModel frame, string propertyName, object propertyValue)
        {
            // Only the guid is kept, not the frame itself, so the store holds no reference to the
            // frame model.
            MediaFrameGuid = frame.Guid;
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        /// <summary>
        /// Returns the guid of the owner frame model.
        /// </summary>
        public Guid MediaFrameGuid { get; private set; }

        /// <summary>
        /// Returns the name of the retained property.
        /// </summary>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Returns or sets the value of the retained property.
        /// </summary>
        public object PropertyValue { get; set; }

        /// <summary>
        /// Updates the owning frame to the given one.
        /// </summary>
        /// <param name="frame"></param>
        public void ChangeFrameReference(IMediaFrameModel frame)
        {
            // Re-keys the element in place; the name and value stay unchanged.
            MediaFrameGuid = frame.Guid;
        }
    }
}
