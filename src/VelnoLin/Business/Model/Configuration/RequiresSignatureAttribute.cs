/*
 * Defines an attribute that marks a class and exposes a signing certificate name through a
 * read-only property.
 */
using System;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Only classes can carry it, at most once each, since AllowMultiple keeps its default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RequiresSignatureAttribute : Attribute
    {
        private readonly string _signingCertificateName;


        public string SigningCertificateName
        {
            get
            {
                return _signingCertificateName;
            }
        }
    }
}
