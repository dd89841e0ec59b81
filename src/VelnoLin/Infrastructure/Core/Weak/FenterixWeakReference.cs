using System;

namespace VelnoLin.Infrastructure.Core.Weak;

/// <summary>
/// Provides a <see cref="WeakReference"/> to a specified object instance.
/// </summary>
/// <typeparam name="T">The type of object referenced.</typeparam>
public class FenterixWeakReference<T> : WeakReference
{
    /// <inheritdoc />
    public FenterixWeakReference(T obj)
        : base(obj)
    {
    }

    /// <summary>
    /// Gets a strongly-typed instance of the underlying <see cref="WeakReference.Target"/> of this <see cref="FenterixWeakReference{T}"/>.
    /// </summary>
    public new T Target => (T)base.Target;
}
