/*
 * A marker attribute with no data, allowed at most once per class.
 */
using System;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ContainsSerializableStreamsAttribute : Attribute
    {
    }
}
