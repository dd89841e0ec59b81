namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Base of the volumes computed from a volume scan for one purpose (e.g. volume rendering); it keeps the
    /// scan they were computed from.
    /// </summary>
    public abstract class DerivedVolumesBase
    {
        protected DerivedVolumesBase(VolumeScan source)
        {
            SourceVolume = source;
        }

        public VolumeScan SourceVolume { get; }

        /// <summary>Releases the derived volumes; the source scan is not theirs to release.</summary>
        public virtual void Dispose()
        {
        }
    }
}
