/*
 * Holds one service mapping, which cannot change once built: the type to register under, whether
 * to add it as an extra named entry instead of the default, and a collection key. All three are
 * set only through the constructor.
 */
namespace VelnoLin.Tools.Extensions.Container
{
    using System;

    internal class ServiceType
    {
        private Type type;
        private string collectionKey;
        private bool appendToExisting;

        public ServiceType(Type type, bool appendToExisting, string collectionKey)
        {
            this.Type = type;
            this.AppendToExisting = appendToExisting;
            this.CollectionKey = collectionKey;
        }

        public Type Type
        {
            get { return this.type; }
            private set { this.type = value; }
        }

        public string CollectionKey
        {
            get { return this.collectionKey; }
            private set { this.collectionKey = value; }
        }

        public bool AppendToExisting
        {
            get { return this.appendToExisting; }
            private set { this.appendToExisting = value; }
        }
    }
}
