/*
 * Runs queued import functions one at a time on thread-pool tasks and passes each result to its
 * callback on the WPF dispatcher. Enqueue adds a function and callback pair and starts work only
 * when the queue was empty. The running pair stays at the head until its continuation removes it
 * and starts the next. A failing callback publishes a confirm message, logs the error and shuts
 * the application down with exit code 2.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Business.Import.Utils
{
	/// <summary>
	/// A serial task runner, that will never stop queueing actions even though errors occur.
	/// </summary>
	public class UnstoppableSerialTaskRunner
	{
		private readonly object _lock = new object();
		private readonly IFenterixEventAggregator _eventAggregator;
		private readonly ILogger _logger;
		private Queue<KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>> _actions = new Queue<KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>>();

		public UnstoppableSerialTaskRunner(ILoggerService loggerService, IFenterixEventAggregator eventAggregator)
		{
			_eventAggregator = eventAggregator;
			_logger = loggerService.GetLogger(GetType());
		}

		public void Enqueue(Func<object, IImportResult> action, Action<IImportResult> finishedCallback)
		{
			lock (_lock)
			{
				_actions.Enqueue(new KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>(action, finishedCallback));
				// A count of one means nothing was running; later items wait for the running
				// item's continuation to start them.
				if (_actions.Count == 1)
				{
					ExecuteNextAction();
				}
			}
		}

		private void ExecuteNextAction()
		{
			KeyValuePair<Func<object, IImportResult>, Action<IImportResult>> action;
			lock (_lock)
			{
				action = _actions.Peek();
			}

			if (action.Key != null)
			{
				// A default token never signals cancellation; it is also what the function
				// receives as its object argument.
				var cts = new CancellationToken();
				Task.Factory.StartNew(() =>
				{
					try
					{
						return action.Key(cts);
					}
					catch (OperationCanceledException)
					{
						// this operation was canceled.
					}
					// A canceled function yields a null result, which the callback still receives.
					return null;
				}, cts).ContinueWith(t =>
				{
					try
					{
						Application.Current.Dispatcher.BeginInvoke(new Action(() =>
						{
							try
							{
								// If the function threw anything but OperationCanceledException,
								// t.Result rethrows it wrapped in an AggregateException, which
								// lands in the catch below.
								action.Value(t.Result);
							}
							catch (Exception dispatchedEx)
							{
								_eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.ImportObservedException, null));
								_logger.Error(dispatchedEx.Message, dispatchedEx);
								// we are exiting, there is nothing to recover from this.
								Application.Current.Shutdown(2);
							}
						}));
					}
					catch (Exception ex)
					{
						_eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.ImportObservedException, null));
						_logger.Error(ex.Message, ex);
						// we are exiting, there is nothing to recover from this.
						Application.Current.Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown(2)));
					}

					lock (_lock)
					{
						// Runs once the callback has been scheduled, so the callback may still be
						// pending on the dispatcher when the next item starts.
						_actions.Dequeue();
						if (_actions.Count > 0)
						{
							ExecuteNextAction();
						}
					}
				});
			}
		}
	}
}
