using System;

namespace VelnoLin.Business.Model.ExternalMetaData.Metaprogramming
{
    /// <inheritdoc />
    /// <summary>
    /// Data attribute added to class properties which assists the IMetaProgram in traversing class object graphs
    /// Attribute added to a class will direct the MetaProgram to return property value (recursive object graph) on path/mapped class.
    /// Working in conjunction with So.MetaProgramming allows MetaData to be applied to nested Objects for data exchange/
    /// Useful for dynamically generated code that requires lists of parameters and values
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MetaAttribute : Attribute
    {
        /// <inheritdoc />
        public override object TypeId
        {
            // Attribute.TypeId normally varies per attribute type. A fixed string gives every
            // MetaAttribute, including subclasses, the same TypeId, which affects code that keys
            // attributes by TypeId.
            get { return "MetaAttributeValue"; }
        }
    }
}
