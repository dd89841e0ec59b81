using System.Xml.Serialization;

namespace SIDEXISNG
{
    /// <summary>
    /// A flag of the printer list, written as TRUE or FALSE.
    /// </summary>
    public class UpperCaseBool
    {
        [XmlText]
        public string Value { get; set; }

        public static explicit operator UpperCaseBool(bool value)
        {
            return new UpperCaseBool { Value = value ? "TRUE" : "FALSE" };
        }
    }
}
