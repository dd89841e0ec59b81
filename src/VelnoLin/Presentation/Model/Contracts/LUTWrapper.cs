/*
 * Wraps a ushort lookup-table array and keeps the given reference without copying it.
 */
namespace VelnoLin.Presentation.Model.Contracts
{
    public class LUTWrapper
    {
        private readonly ushort[] _data;

        public LUTWrapper(ushort[] data)
        {
            _data = data;
        }

        public ushort[] Data => _data;

    }
}
