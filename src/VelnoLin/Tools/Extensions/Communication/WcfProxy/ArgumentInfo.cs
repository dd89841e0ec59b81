/*
 * Pairs an argument name with its value, both fixed at construction, so a call argument can be
 * passed around as one record.
 */
namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    internal class ArgumentInfo
    {
        private readonly string _name;
        private readonly object _value;

        public ArgumentInfo(string name, object value)
        {
            _name = name;
            _value = value;
        }

        public string Name => _name;

        public object Value => _value;
    }
}
