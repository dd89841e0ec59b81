// A stand-in for AlternateContentPropertyAttribute of the Visual Studio WPF designer extensibility: metadata that the
// designer reads to offer a property as alternate content. There is no designer here; nothing reads it at run time.
namespace Microsoft.Windows.Design.PropertyEditing
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AlternateContentPropertyAttribute : Attribute
    {
    }
}
