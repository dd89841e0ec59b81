/*
 * Attribute holding a string identifier that is checked at construction to be non-blank, then
 * exposed through a property that code outside the class can read but not set.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    public class MediaFrameDtoTypeKeyAttribute : Attribute
    {
        private string _logicalIdentifier;
        public MediaFrameDtoTypeKeyAttribute(string logicalIdentifier)
        {
            // Null, empty or whitespace-only identifiers fail this check.
            Assertion.IsTrue(!string.IsNullOrWhiteSpace(logicalIdentifier), "Logical identifier must be specified.");
            LogicalIdentifier = logicalIdentifier;
        }

        public string LogicalIdentifier
        {
            get { return _logicalIdentifier; }
            private set { _logicalIdentifier = value; }
        }

    }
}
