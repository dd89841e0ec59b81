namespace VelnoLin.Tools.Extensions.Memory
{
    /// <summary>
    /// The memory an operation needs, in bytes: the permanent part stays allocated afterwards, the
    /// temporary part only while the operation runs. Tokens are totalled before the operation starts
    /// to decide whether enough memory is free.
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
            return $"Permanent: {PermanentMemCost}, Temporary: {TemporaryMemCost}";
        }
    }
}
