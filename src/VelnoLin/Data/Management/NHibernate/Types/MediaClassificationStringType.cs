/*
 * Stores MediaClassification values as member names in text, read back by name;
 * MediaBaseDescriptorMapping uses it for Classification, limited to 128 characters.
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
    class MediaClassificationStringType : EnumStringType
    {
        public MediaClassificationStringType() : base(typeof(MediaClassification))
        {
        }
    }                   
}
