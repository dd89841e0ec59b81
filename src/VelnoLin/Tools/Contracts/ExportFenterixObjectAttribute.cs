using System;

namespace VelnoLin.Tools.Contracts
{
    /// <summary>
    /// Marks a class whose objects the application exports, under the contract type given, or under
    /// the class itself when none is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExportFenterixObjectAttribute : Attribute
    {
        public ExportFenterixObjectAttribute()
        {
        }

        public ExportFenterixObjectAttribute(Type contractType)
        {
            ContractType = contractType;
        }

        /// <summary>
        /// The type that the objects are exported as; null for the class itself.
        /// </summary>
        public Type ContractType { get; }
    }
}
