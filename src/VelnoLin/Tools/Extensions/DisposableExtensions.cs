using System;
using System.Collections.Generic;


namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Utility class for <see cref="IDisposable"/>
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        /// Adds the <paramref name="disposableInstance"/> to the <paramref name="compositeDisposable"/>.
        /// </summary>
        /// <typeparam name="T">Type of the <paramref name="disposableInstance"/>.</typeparam>
        /// <param name="disposableInstance">Reference at the <see cref="IDisposable"/> instance.</param>
        /// <param name="compositeDisposable">Reference at the <see cref="ICollection{T}"/>.</param>
        /// <returns>Reference at the <paramref name="disposableInstance"/>, exposed as type of <typeparamref name="T"/>.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static T DisposeWith<T>(this T disposableInstance, ICollection<IDisposable> compositeDisposable)
            where T : IDisposable
        {
            // The check is a boxing-free null test, so a value-type T never throws here.
            if (disposableInstance is null)
                throw new ArgumentNullException(nameof(disposableInstance));

            if (compositeDisposable is null)
                throw new ArgumentNullException(nameof(compositeDisposable));

            // The collection now owns the instance; whoever disposes the collection's items
            // disposes this one too.
            compositeDisposable.Add(disposableInstance);

            // Returning the instance lets a call be chained straight after creating the
            // subscription.
            return disposableInstance;
        }
    }
}
