/*
 * NHibernate type that stores MediaCategory values as their member names in a string column;
 * MediaBaseDescriptorMapping uses it for Category.
 */
using System;
using FluentNHibernate.Data;
using FluentNHibernate.Mapping;
using NHibernate.Type;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Data.Management.NHibernate.Mappings;

namespace VelnoLin.Data.Management.NHibernate.Types
{
    [Serializable]
    class MediaCategoryStringType : EnumStringType
    {
        public MediaCategoryStringType() : base(typeof(MediaCategory))
        {
        }
    }                   
}
