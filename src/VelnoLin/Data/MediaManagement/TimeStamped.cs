namespace VelnoLin.Data.MediaManagement;

/// <summary>
/// A query projection that carries one creation time stamp, so that an empty result reads as null.
/// </summary>
internal class TimeStamped<T>
{
    public TimeStamped(T creationTimeStamp)
    {
        CreationTimeStamp = creationTimeStamp;
    }

    public T CreationTimeStamp { get; }
}
