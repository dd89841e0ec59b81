/*
 * Runs loads on a BackgroundWorker and coalesces requests that arrive while a load is running. A
 * busy Load flags the current run's token as cancelled and remembers only the newest argument.
 * When the run ends, the completion handler starts the remembered load with a fresh token. It then
 * reports the finished run with its own argument and token. DoWork subscribers receive the
 * argument and token through LoaderDoWorkEventArgs, and the worker carries them back as an object
 * array.
 */
using System;
using System.ComponentModel;

namespace VelnoLin.Tools.Data
{
    public class DataLoader<TResult, TParameter> 
        where TResult : class
        where TParameter : class
    {
        #region members

        public delegate void LoaderDoWorkEventHandler(object sender, LoaderDoWorkEventArgs<TResult, TParameter> e);
        public delegate void LoaderWorkCompletedEventHandler(object sender, LoaderWorkCompletedEventArgs<TResult, TParameter> e);

        private readonly BackgroundWorker _loader;
        /// <summary>
        /// Set by a busy Load and consumed by the completion handler to chain the next run.
        /// </summary>
        private bool _restartRequested = false;
        /// <summary>
        /// The same instance is passed into the running work, so setting its flag here is seen by
        /// that run. Each run gets a new instance, so a stale flag cannot leak into the next run.
        /// </summary>
        private FenterixCancellationToken _canceletionToken;

        private LoaderWorkCompletedEventHandler _runWorkerCompletedHandler;
        private LoaderDoWorkEventHandler _doWorkHandler;
        private bool _isLoading;

        /// <summary>
        /// Only the most recent busy request survives. Calling Load(a), then Load(b) and Load(c)
        /// while a runs makes c the single follow-up run, and b never starts.
        /// </summary>
        private TParameter _nextTarget;
        private TParameter _currentTarget;

        #endregion

        #region events

        public event LoaderWorkCompletedEventHandler RunWorkerCompleted { add { _runWorkerCompletedHandler += value; } remove { _runWorkerCompletedHandler -= value; } }
        public event LoaderDoWorkEventHandler DoWork { add { _doWorkHandler += value; } remove { _doWorkHandler -= value; } }

        #endregion

        #region properties

        /// <summary>
        /// Stays true across chained restarts and turns false only when a run ends with no restart
        /// pending.
        /// </summary>
        public bool IsBusy { get { return _isLoading; } }

        #endregion

        #region methods

        public DataLoader()
        {
            _loader = new BackgroundWorker();
            _loader.DoWork += LocalDoWork;
            _loader.RunWorkerCompleted += LocalWorkerCompleted;
        }

        public void Cancel()
        {
            // Before the first Load no token exists, and this early return avoids touching it.
            if (!IsBusy)
                return;
            _canceletionToken.IsCancelled = true;
        }

        public void Load(TParameter arg)
        {
            if (_loader.IsBusy)
            {
                _restartRequested = true;
                _canceletionToken.IsCancelled = true;
                _nextTarget = arg;
                return;
            }

            // The argument array order, parameter first and token second, must match how
            // LocalDoWork unpacks it.
            _canceletionToken = new FenterixCancellationToken();
            _isLoading = true;
            _currentTarget = arg;
            _loader.RunWorkerAsync(new object[] { arg, _canceletionToken });
        }

        #endregion

        #region private handler

        /// <summary>
        /// Runs on the worker's thread and forwards the typed result and cancel flag back into the
        /// BackgroundWorker's event arguments.
        /// </summary>
        private void LocalDoWork(object sender, DoWorkEventArgs e)
        {
            var arguments = e.Argument as object[];
            var doWorkEventArgs = new LoaderDoWorkEventArgs<TResult, TParameter>(
                arguments[0] as TParameter,
                arguments[1] as FenterixCancellationToken);

            _doWorkHandler(sender, doWorkEventArgs);
            e.Result = doWorkEventArgs.Result;
            e.Cancel = doWorkEventArgs.Cancel;      
        }

        private void LocalWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Captured before a restart overwrites these fields, so the event describes the run
            // that just ended.
            var completedTarget = _currentTarget;
            var completedToken = _canceletionToken;

            if (!_restartRequested)
            {
                _isLoading = false;
            }
            else
            {
                _canceletionToken = new FenterixCancellationToken();
                _restartRequested = false;
                _currentTarget = _nextTarget;
                _loader.RunWorkerAsync(new object[] { _currentTarget, _canceletionToken });
            }

            // A failed or cancelled run reports a null result.
            var result = e.Error == null && !e.Cancelled ? e.Result as TResult : null;
            // The finished run's own token is reported, so a superseded run keeps its cancel flag.
            _runWorkerCompletedHandler(sender, new LoaderWorkCompletedEventArgs<TResult, TParameter>(
                result,
                completedTarget,
                e.Error,
                completedToken.IsCancelled));
        }

        #endregion
    }

    /// <summary>
    /// The typed Argument and Result hide the base members. The token is internal and exposes the
    /// cancel flag to handlers in this assembly.
    /// </summary>
    public class LoaderDoWorkEventArgs<R, T> : DoWorkEventArgs
    {
        private T _argument;
        private R _result;
        private FenterixCancellationToken _canceletionToken;

        internal LoaderDoWorkEventArgs(T argument, FenterixCancellationToken cancellationToken)
            : base(argument)
        {
            _canceletionToken = cancellationToken;
            _argument = argument;
        }

        internal FenterixCancellationToken CancellationToken => _canceletionToken;

        /// <summary>
        /// Also writes base.Result, so code reading the untyped base view sees the same value.
        /// </summary>
        public new R Result { get { return _result; } set { _result = value; base.Result = value; } }

        public new T Argument { get { return _argument; } }
    }

    /// <summary>
    /// Passing the error and cancel flag to the base keeps Error and Cancelled meaningful. The
    /// typed Result hides the base getter, which throws when an error or cancellation is present.
    /// </summary>
    public class LoaderWorkCompletedEventArgs<R, T> : RunWorkerCompletedEventArgs
    {
        private T _argument;
        private R _result;

        public LoaderWorkCompletedEventArgs(R result, T argument, Exception exception, bool cancelled)
            : base(result, exception, cancelled)
        {
            _result = result;
            _argument = argument;
        }

        public new R Result { get { return _result; } }

        public T Argument { get { return _argument; } }
    }
}
