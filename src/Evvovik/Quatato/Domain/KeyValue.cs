/*
 * Configuration entry whose key is limited to two known names and whose value is free text.
 * Equality and hashing use only the key, so two entries with the same key count as equal whatever
 * their values or IDs.
 */
using System;

namespace Evvovik.Quatato.Domain
{

    /// <summary>
    ///DO for "KeyValue" DB table
    /// </summary>
    public class KeyValue : IDomainObject
    {

        public static readonly string DataConfKey_DataBaseVersion = "DataBaseVersion";
        public static readonly string DataConfKey_PathToDataSource = "AbsoluteDataSourceDirectory";

        private string _ConfigKey;
        private string _ConfigValue;
        private long _ID;


        private int _Version;


        public virtual string ConfigKey
        {
            get
            {
                return _ConfigKey;
            }
            set
            {
                // Null is accepted, but any other string outside the two constants throws. For
                // example, "Foo" raises ArgumentOutOfRangeException and leaves the old key in
                // place.
                if (value == null || value == DataConfKey_DataBaseVersion || value == DataConfKey_PathToDataSource)
                {
                    _ConfigKey = value;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException(value + " is not a value allowed as a ConfigKey");
                }
            }
        }


        public virtual string ConfigValue
        {
            get
            {
                return _ConfigValue;
            }
            set
            {
                _ConfigValue = value;
            }
        }


        public virtual long ID
        {
            get { return _ID; }
        }
        public override bool Equals(object obj)
        {
            if ((object)this == obj) return true;
            if (obj == null) return false;
            // Subclass instances pass this check as well.
            if (!typeof(KeyValue).IsAssignableFrom(obj.GetType())) return false;
            KeyValue tmpKeyValue = (KeyValue)obj;
            // Two entries with null keys compare equal here, since string == treats null as equal
            // to null.
            return ConfigKey == tmpKeyValue.ConfigKey;
        }

        public override int GetHashCode()
        {
            // Because this throws, an entry must have its key set before it goes into a hash-based
            // collection such as a Dictionary or HashSet.
            if (ConfigKey == null)
            {
                throw new ArgumentNullException("ConfigKey must not be null to generate hash code");
            }
            else
            {
                return ConfigKey.GetHashCode();
            }
        }
        public virtual long GetID()
        {
            return _ID;
        }
    }
}
