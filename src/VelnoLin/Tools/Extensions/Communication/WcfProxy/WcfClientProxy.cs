/*
 * Turns a WCF service contract interface into a dynamic proxy. Calls made through the interface
 * value arrive in TryInvokeMember. That method opens a ChannelFactory when none exists, invokes
 * the matching contract method on its channel, and times and logs the call. The factory is built
 * from a stored delegate. After a communication or timeout failure it is aborted and dropped, so
 * the next call builds a fresh factory and channel. Faults are logged with their detail and leave
 * the factory in place, while any other error closes it.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Communication;
using System;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy;

internal partial class WcfClientProxy<T> : DynamicObject where T : class
{
    /// <summary>
    /// Static in a generic class, so one lock is shared by every proxy of the same contract type T,
    /// not one per instance.
    /// </summary>
    private static readonly object _locker = new();
    private readonly bool _isStreamed;
    private readonly ServiceMetadata<T> _metadata;
    /// <summary>
    /// Kept as a delegate so a new factory can be made whenever the previous one was aborted or
    /// closed and set to null.
    /// </summary>
    private readonly Func<ChannelFactory<T>> _channelFactoryFactory;
    private readonly ILogger _logger;
    private readonly MethodResolver _methodResolver;
    private T? _wrappedObject;
    private ChannelFactory<T>? _channelFactory;
    private readonly T _proxy;

    /// <summary>
    /// A proxy whose channels are made for the given endpoint.
    /// </summary>
    public WcfClientProxy(ServiceMetadata<T> metadata, ServiceEndpoint serviceEndpoint, ILogger logger, bool isStreamed)
        : this(metadata, () => new ChannelFactory<T>(serviceEndpoint), logger)
    {
        // Only set here; the configuration-name constructor leaves it false, which only changes
        // the log text.
        _isStreamed = isStreamed;
    }

    /// <summary>
    /// A proxy whose channels are made for the client endpoint of that name in the configuration file.
    /// </summary>
    public WcfClientProxy(ServiceMetadata<T> metadata, string endpointConfigurationName, ILogger logger)
        : this(metadata, () => new ChannelFactory<T>(endpointConfigurationName), logger)
    {
    }

    private WcfClientProxy(ServiceMetadata<T> metadata, Func<ChannelFactory<T>> channelFactoryFactory, ILogger logger)
    {
        _methodResolver = new MethodResolver(typeof(T));

        if (!typeof(T).IsInterface)
            throw new Exception("Proxy can only work with interfaces.");

        _metadata = metadata;
        _channelFactoryFactory = channelFactoryFactory;
        _logger = logger;

        // ImpromptuInterface wraps this DynamicObject in an object implementing T, so each
        // interface call is routed to TryInvokeMember.
        _proxy = ImpromptuInterface.Impromptu.ActLike<T>(this);
    }

    public T Value => _proxy;

    public override bool TryInvokeMember(InvokeMemberBinder binder, object[]? args, out object? result)
    {
        // Find the method that matches the call
        var method = _methodResolver.FindMethod(binder.Name);

        if (method == null)
        {
            // After this is logged, returning false makes the dynamic call fail at the binder
            // instead of reaching a channel.
            _logger.Error($"The method '{binder.Name}' was not found on inner object.");
            result = default;
            return false;
        }

        try
        {
            // Started before the factory check, so the first call's time also includes creating
            // and opening the factory.
            var sw = new Stopwatch();
            sw.Start();

            lock (_locker)
            {
                // A null factory means either the first call or a reset after a failure; the
                // channel is recreated together with it.
                if (_channelFactory is null)
                {
                    _channelFactory = _channelFactoryFactory();
                    _channelFactory.Open();
                    _wrappedObject = _channelFactory.CreateChannel();
                }
            }

            try
            {
                result = method.Invoke(_wrappedObject, args);
            }
            catch (TargetInvocationException outerEx)
            {
                // Unwraps the reflection wrapper so the catch clauses below see the exception type
                // the channel actually threw.
                throw outerEx.InnerException ?? outerEx;
            }

            if (_metadata.IsLoggingEnabled(binder.Name))
                _logger.Debug($"Proxy: Intercepted call for: {binder.Name} - Streamed: {_isStreamed} - Time: {sw.ElapsedMilliseconds}");

            // Logged for every call above 100 ms, whether or not logging is enabled for that
            // method in the metadata.
            if (sw.ElapsedMilliseconds > 100)
                _logger.Debug($"Proxy: Intercepted call for: {binder.Name} - Streamed: {_isStreamed} - Time: {sw.ElapsedMilliseconds} exceeded timeout of 100ms.");

            return true;
        }
        catch (FaultException ex)
        {
            // FaultException derives from CommunicationException, so it must be caught first;
            // faults keep the factory open.
            object detail = "not specified";
            // A typed FaultException<TDetail> has one generic argument, and dynamic access then
            // reads its Detail property.
            if (ex.GetType().GetGenericArguments().Count() == 1)
            {
                dynamic v = ex;
                detail = v.Detail;
            }

            _logger.Error(
            $"A fault occurred while intercepting a call to method '{binder.Name}'\r\nDetail: {detail.Print(5)}", ex);

            throw;
        }
        catch (CommunicationException ex)
        {
            _logger.Error($"A communication exception occurred while intercepting a call to method '{binder.Name}'", ex);
            // Abort drops the factory without a graceful close; the next call builds a new one.
            AbortFactory();
            throw;
        }
        catch (TimeoutException ex)
        {
            _logger.Error($"A timeout occurred while intercepting a call to method '{binder.Name}'", ex);
            AbortFactory();
            throw;
        }
        catch (Exception ex)
        {
            _logger.Error($"A generic exception occurred while intercepting a call to method '{binder.Name}'", ex);
            CloseFactory();
            throw;
        }
    }

    /// <summary>
    /// Tries a graceful Close and falls back to Abort if Close throws; either way the factory is
    /// cleared so the next call recreates it.
    /// </summary>
    private void CloseFactory()
    {
        try
        {
            _channelFactory?.Close();
        }
        catch
        {
            _channelFactory?.Abort();
        }

        _channelFactory = null;
    }

    private void AbortFactory()
    {
        _channelFactory?.Abort();
        _channelFactory = null;
    }
}
