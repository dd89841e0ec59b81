/*
 * Builds string ids from the generic type argument's full name, ignoring keyInput's value, with
 * additionalIdInfo as an optional suffix.
 */
namespace VelnoLin.Tools.IdGenerators
{
    public class TypeIdGenerator : IIdGenerator<string>
    {
        // member variables
        private const string ID_NAMING_TEMPLATE = "{0}-{1}";

        public string Create<TIdTypeInstance>(TIdTypeInstance keyInput, string additionalIdInfo = null)
        {
            // typeof uses the static type argument, not the runtime type of keyInput.
            string result = typeof(TIdTypeInstance).FullName;
            if (!additionalIdInfo.IsNotNullOrEmpty())
                return result;

            // For TIdTypeInstance System.String and additionalIdInfo "A", the result is
            // "System.String-A".
            return string.Format(ID_NAMING_TEMPLATE, result, additionalIdInfo);
        }
    }
}
