/*
 * Field-only marker attribute, at most one per field, carrying no data.
 */
using System;

namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class InAttribute : Attribute
    {
    }
}
