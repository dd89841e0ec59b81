using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Data
{
    /// <summary>
    /// A container that tracks changes made to it.
    /// </summary>
    /// <typeparam name="T">The type of the container.</typeparam>
    public class ChangeTrackerContainer<T> : IChangeTrackerContainer<T>
    {
        private T _default;
        private bool _hasDefault;
        private AcquireDefaultDelegate? _acquireDefaultAsync;
        private T _value;
        private bool _isChanged;

        /// <summary>
        /// Creates a new instance of the <see cref="ChangeTrackerContainer{T}"/> container.
        /// </summary>
        /// <param name="default">The default state value of the container.</param>
        public ChangeTrackerContainer(T @default = default)
        {
            _default = @default;
            _hasDefault = true;
            // Until Set is called, IsChanged is false, so Get returns the default and this
            // placeholder is never read.
            _value = default!;
            IsChanged = false;
        }

        /// <summary>
        /// Will set the given value to the container state, and also set the <see cref="IChangeTrackerContainer.IsChanged"/> to true.
        /// </summary>
        public void Set(T value)
        {
            _value = value;
            IsChanged = true;
        }

        /// <summary>
        /// Sets the default state when acquired using the given <see cref="AcquireDefaultDelegate"/>
        /// </summary>
        /// <param name="acquireDefaultAsync">A delegate to acquire a default value for the default state.</param>
        public void SetDefault(AcquireDefaultDelegate acquireDefaultAsync)
        {
            _acquireDefaultAsync = acquireDefaultAsync;
            // Clearing _hasDefault makes the next read call the delegate instead of returning an
            // old default.
            _default = default!;
            _hasDefault = false;
        }

        /// <summary>
        /// Sets the default state to when no value has been set.
        /// </summary>
        public void SetDefault(T @default)
        {
            // The delegate is left in place but is not called while _hasDefault is true.
            _default = @default;
            _hasDefault = true;
        }

        /// <summary>
        /// Clears the state value and resets the <see cref="IChangeTrackerContainer.IsChanged"/> flag to false.
        /// </summary>
        public void Clear()
        {
            IsChanged = false;
            // Clear resets only the set value, so a default acquired earlier stays cached.
            _value = default!;
        }

        /// <summary>
        /// Whether it has changed since initialization, last cleared, or has just been set.
        /// </summary>
        public bool IsChanged
        {
            get => _isChanged;
            private set => _isChanged = value;
        }

        /// <summary>
        /// If <see cref="IsChanged"/> is true, will execute the given delegate with the value as the first parameter.
        /// </summary>
        public void ApplyWhenChanged(Action<T> applyAction)
        {
            if (IsChanged)
                applyAction(_value);
        }

        /// <summary>
        /// If <see cref="IsChanged"/> is true, will execute the given delegate with the value as the first parameter.
        /// </summary>
        public Task ApplyWhenChangedAsync(Func<T, Task> applyAction)
        {
            if (IsChanged)
                return applyAction(_value);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets the current value, whether the default state value or the set value depending on whether <see cref="IsChanged"/> is true or false, respectively.
        /// </summary>
        public T Get()
        {
            // Task.Run moves the wait onto the thread pool so that blocking on Result cannot
            // deadlock a captured synchronization context. Faults come back wrapped in an
            // AggregateException.
            var task = Task.Run(async () => await GetAsync(CancellationToken.None).ConfigureAwait(false));
            return task.Result;
        }

        /// <summary>
        /// Gets the current value, whether the default state value or the set value depending on whether <see cref="IsChanged"/> is true or false, respectively.
        /// </summary>
        public Task<T> GetAsync(CancellationToken cancellationToken = default)
        {
            if (IsChanged)
                return Task.FromResult(_value);

            return GetDefaultAsync(cancellationToken);
        }

        private async Task<T> GetDefaultAsync(CancellationToken cancellationToken = default)
        {
            if (_hasDefault is false)
            {
                if (_acquireDefaultAsync != null)
                {
                    // The result is cached after the first success. Concurrent first reads can
                    // each call the delegate, and a failing call leaves _hasDefault false so the
                    // next read tries again.
                    _default = await _acquireDefaultAsync.Invoke(cancellationToken).ConfigureAwait(false);
                    _hasDefault = true;
                }
                else
                    throw new NotSupportedException("The default value is not supported.");
            }

            return _default;
        }

        /// <summary>
        /// A delegate for when the default state value is an asynchronous operation.
        /// </summary>
        public delegate Task<T> AcquireDefaultDelegate(CancellationToken cancellationToken);
    }
}
