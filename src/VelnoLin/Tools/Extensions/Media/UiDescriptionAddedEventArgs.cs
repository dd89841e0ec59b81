using System;

namespace VelnoLin.Tools.Extensions.Media
{
    public class UiDescriptionAddedEventArgs: EventArgs {
        /// <summary>
        /// The key, type and description are stored as given, with no null checks, so handlers must
        /// tolerate whatever the caller passed.
        /// </summary>
        public UiDescriptionAddedEventArgs(string key, Type type, UiDescriptionSet desc) {
            {
                Key = key;
                Type = type;
                UiDescription = desc;
            }
        }

        public string Key { get; private set; }

        public Type Type { get; private set; }

        public UiDescriptionSet UiDescription { get; private set; }
    }
}
