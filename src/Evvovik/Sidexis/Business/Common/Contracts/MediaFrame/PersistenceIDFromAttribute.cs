/*
 * Base class that resolves its persistence ID once, in the constructor, from the
 * PersistenceIDAttribute on the runtime type, and caches it.
 */
using System;
using VelnoLin.Data.Dto;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    public abstract class PersistenceIDFromAttribute : IPersistableByString
    {
        private readonly string _id;

        protected PersistenceIDFromAttribute()
        {
            _id = RetrieveID();
        }

        public string PersistenceID
        {
            get { return _id; }
        }
        private string RetrieveID()
        {
            foreach (Attribute attribute in Attribute.GetCustomAttributes(GetType()))
            {
                PersistenceIDAttribute id = attribute as PersistenceIDAttribute;
                if (id != null)
                {
                    return id.ID;
                }
            }
            // Without the attribute, the full type name is used, so a class Foo in namespace Bar
            // gets the ID Bar.Foo.
            return GetType().ToString();
        }
    }
}
