namespace VelnoLin.Tools.Extensions.Memory
{
    /// <summary>
    /// The memory cost of an operation in bytes: the permanent part stays allocated afterwards, the
    /// temporary part only while the operation runs.
    /// </summary>
    public class MemCostToken
    {
        public MemCostToken(ulong permanentMemCost, ulong temporaryMemCost)
        {
            PermanentMemCost = permanentMemCost;
            TemporaryMemCost = temporaryMemCost;
        }

        public ulong PermanentMemCost { get; }

        public ulong TemporaryMemCost { get; }

        public override string ToString()
        {
            return $"Permanent: {PermanentMemCost}, temporary: {TemporaryMemCost}";
        }
    }
}
