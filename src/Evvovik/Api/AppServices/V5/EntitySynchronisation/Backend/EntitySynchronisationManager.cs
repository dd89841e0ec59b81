/*
 * Keeps a live list of HTTPS callback registrations, buffers entity-change events for each one,
 * and pushes them as JSON POSTs from a background loop. The constructor subscribes to the global
 * entity-changed event, loads persisted registrations with one circular buffer each, and starts
 * the dispatch loop. HandleEntityChangedNotification fills the buffers of registrations whose
 * types match the event. DispatchEvents, roughly every 100 ms, refreshes and prunes registrations
 * and then calls SendNotification for each one, which empties a buffer only after a successful
 * POST. _receipientsLock guards the registration list and client map, _notificationsLock guards
 * the buffers, and the shown code never holds both at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.JsonConverters;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.CommonTypes;
using Evvovik.Api.AppServices.V5.Types.EntitySynchronisation;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend
{
    using Environment = System.Environment;

    public class EntitySynchronisationManager
    {
        /// <summary>
        /// One buffer per registration Guid, read and changed under _notificationsLock. The
        /// constructor fills it before the dispatch task starts. HandleEntityChangedNotification
        /// also creates a buffer on demand when a matching registration has none.
        /// </summary>
        private readonly Dictionary<Guid, CircularBuffer<EntityChangedNotification>> _bufferedNotifications;
        private readonly object _notificationsLock = new object();
        /// <summary>
        /// Store for registrations: loaded once at construction, then written on register, on
        /// removal, and every 600 loop passes.
        /// </summary>
        private readonly RegisteredCallbackPersistanceGateway _gateway;
        private readonly ILogger _logger;
        private readonly object _receipientsLock = new object();
        /// <summary>
        /// The live registrations, holding the same list instance that _gateway.LoadAll returned;
        /// changes to it are made under _receipientsLock.
        /// </summary>
        private readonly IList<RegisteredCallback> _receipients;
        /// <summary>
        /// Per-registration HttpClient entries; the shown code only cancels, disposes and removes
        /// them here, because sending goes through HttpWebRequest.
        /// </summary>
        private readonly IDictionary<Guid, HttpClient> _receipientClients;
        /// <summary>
        /// The dispatch loop checks this token on every pass and exits once cancellation is
        /// requested.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// The entity types a client may subscribe to: every AvailableTypes value except
        /// ModelIdLandmarkMapping. TryRegisterCallback drops requested names outside this set
        /// without reporting an error.
        /// </summary>
        internal static readonly IEnumerable<AvailableTypes> ValidEntityTypes = Enum.GetValues(typeof(AvailableTypes))
            .Cast<AvailableTypes>()
            .Except(new[]
            {
                AvailableTypes.ModelIdLandmarkMapping
            });

        /// <summary>
        /// Buffers for the persisted registrations are created before the list is assigned and
        /// before the dispatch task starts, so the loop finds a buffer for every loaded
        /// registration. If LoadAll returns a duplicate Guid, Dictionary.Add throws and
        /// construction fails.
        /// </summary>
        public EntitySynchronisationManager(ILoggerService loggerService, RegisteredCallbackPersistanceGateway gateway)
        {
            _logger = loggerService.GetLogger(typeof(EntitySynchronisationManager));
            _bufferedNotifications = new Dictionary<Guid , CircularBuffer<EntityChangedNotification>>();
            _gateway = gateway;
            cancellationTokenSource = new CancellationTokenSource();

            VelnoLin.Data.Management.Contracts.Events.OnEntityChanged += HandleEntityChangedNotification;
            _receipientClients = new ConcurrentDictionary<Guid, HttpClient>();
            var loadedReceipients = _gateway.LoadAll();
            foreach (var registeredCallback in loadedReceipients)
            {
                _bufferedNotifications.Add(registeredCallback.Guid, new CircularBuffer<EntityChangedNotification>(registeredCallback.BufferSize));
            }
            _receipients = loadedReceipients;
            // The task runs on the thread pool, and its loop sleeps in place, so it occupies one
            // pool thread for as long as the manager lives.
            var t = new Task(() =>
            {
                var token = cancellationTokenSource.Token;
                DispatchEvents(token);
            });
            t.Start();
        }

        /// <summary>
        /// Probes the URL with an empty, non-full notification whose last argument is -1. The
        /// blocking send runs through Task.Run so the registering caller can await it. Exceptions
        /// are logged and turned into a failed result instead of being thrown.
        /// </summary>
        private async Task<HttpCallResult> TrySendInitialMessage(RegisteredCallback registeredCallback)
        {
            var ret = await Task.Run(() =>
            {
                var payLoad = new EntityNotification(new List<EntityContainer>(), registeredCallback.Guid, false, -1);
                var res = new HttpCallResult();
                try
                {
                    res = SendNotificationToCallback(registeredCallback, payLoad);
                    return res;
                }
                catch (HttpRequestException ex)
                {
                    _logger.Warn(string.Format("Initial callback didn't succeed for {0}", registeredCallback.CallbackUrl), ex);
                    res.Succeeded = false;
                    res.FailReasons.Append(string.Format("Initial callback didn't succeed for {0}.{1}Reason: {2}", registeredCallback.CallbackUrl, Environment.NewLine, ex.Message));
                }
                catch (Exception ex)
                {
                    _logger.Warn(string.Format("Initial callback didn't succeed for {0}", registeredCallback.CallbackUrl), ex);
                    res.Succeeded = false;
                    res.FailReasons.Append(string.Format("Initial callback didn't succeed for {0}.{1}Reason: {2}", registeredCallback.CallbackUrl, Environment.NewLine, ex.Message));
                }

                return res;
            });

            return ret;
        }

        /// <summary>
        /// Sends the payload as an indented-JSON POST, synchronously, with a 30 s timeout.
        /// Succeeded is set true only on status 200. A 409 reply, whether it arrives as a status
        /// code or inside a WebException, also unregisters the registration. During registration
        /// the new Guid is not yet in the list, so a 409 there simply makes the registration fail.
        /// All exceptions are caught and returned in the result.
        /// </summary>
        private HttpCallResult SendNotificationToCallback(RegisteredCallback registeredCallback, EntityNotification payLoad)
        {
            var res = new HttpCallResult();
            try
            {
                var json = payLoad.ToJsonString(true);
                byte[] buffer = Encoding.UTF8.GetBytes(json);

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(registeredCallback.CallbackUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 30000;
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = buffer.Length;
                if (registeredCallback.AuthenticationMethod == CallbackAuthenticationMethod.BasicAuthentication)
                {
                    // The credentials were encrypted with the registration Guid string as the key
                    // argument. They are decrypted for each request and sent as Base64 of their
                    // ASCII bytes, so any non-ASCII character becomes '?'.
                    string decryptedcredentials = Encrypt.DecryptString(registeredCallback.SecuredAuthenticationCredentials, registeredCallback.Guid.ToString());
                    
                    var encodedcredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(decryptedcredentials));
                    httpWebRequest.Headers.Add("Authorization", "Basic " + encodedcredentials);
                }

                // The hook applies to this request only and accepts the server certificate exactly
                // when no SSL policy errors are reported.
                httpWebRequest.ServerCertificateValidationCallback = ServerCertificateValidationCallback;
                
                // The body is written before GetResponse is called, and ContentLength was set from
                // the same byte array, so the two lengths match.
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    _logger.Debug(string.Format("send {0} to {1}, {2}", json, registeredCallback.CallbackUrl, registeredCallback.Guid));
                    requestStream.Write(buffer, 0, buffer.Length);
                    requestStream.Flush();
                   
                    HttpWebResponse httpResponse = null;
                    try
                    {
                        // With default settings, GetResponse throws a WebException for 4xx and 5xx
                        // statuses, so a 409 normally reaches the catch below rather than the
                        // Conflict branch here.
                        httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                        if (httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            _logger.Debug(string.Format("SendNotificationToCallback callback succeeded for {0}", registeredCallback.CallbackUrl));
                            res.Succeeded = true;
                        }
                        else if (httpResponse.StatusCode == HttpStatusCode.Conflict)
                        {
                            _logger.Warn(string.Format("SendNotificationToCallback callback didn't succeed for {0}- StatusCode: {1}, unregister callback.", registeredCallback.CallbackUrl,
                                httpResponse.StatusCode));
                            TryUnregisterCallback(registeredCallback.Guid);
                            res.Succeeded = false;
                            res.FailReasons.Append(string.Format("Call resulted in StatusCode {0} - {1} ", httpResponse.StatusCode, httpResponse.StatusDescription));
                        }
                        else
                        {
                            _logger.Warn(string.Format("SendNotificationToCallback callback didn't succeed for {0}- StatusCode: {1}", registeredCallback.CallbackUrl, httpResponse.StatusCode));
                            res.Succeeded = false;
                            res.FailReasons.Append(string.Format("Call resulted in StatusCode {0} - {1} ", httpResponse.StatusCode, httpResponse.StatusDescription));
                        }
                    }
                    catch (WebException ex)
                    {
                        // When the server did answer, ex.Response carries its status, and only 409
                        // gets specific handling.
                        httpResponse = ex.Response as HttpWebResponse;
                        if (httpResponse != null)
                        {
                            if (httpResponse.StatusCode == HttpStatusCode.Conflict)
                            {
                                var error = string.Format("Call resulted in StatusCode {0} - {1}, {2}", httpResponse.StatusCode, httpResponse.StatusDescription, ex);
                                _logger.Error(error);
                                TryUnregisterCallback(registeredCallback.Guid);
                                res.Succeeded = false;
                                res.FailReasons.Append(error);
                            }
                        }
                        else
                        {
                            // No response object means the failure happened before any reply (name
                            // resolution, connection, timeout); ex.Status tells which.
                            res.Succeeded = false;
                            res.FailReasons.Append(string.Format("Call resulted in WebException StatusCode {0} ", ex.Status));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("SendNotificationToCallback callback didn't succeed for {0}", registeredCallback.CallbackUrl), ex);
                        res.Succeeded = false;
                        res.FailReasons.Append(string.Format("Call resulted in error {0} ", ex.Message));
                    }
                    finally
                    {
                        // Closing the response releases its connection back to the pool.
                        if (httpResponse != null)
                        {
                            httpResponse.Close();
                        }
                        if (requestStream != null)
                        {
                            requestStream.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("SendNotificationToCallback callback didn't succeed for {0}", registeredCallback.CallbackUrl), ex);
                res.Succeeded = false;
                res.FailReasons.Append(string.Format("Exception occured: {0}", ex));
            }
            return res;
        }

        /// <summary>
        /// Validates the URL and removes existing registrations for the same URL. It then filters
        /// the requested types, encrypts the credentials under a new Guid and probes the endpoint.
        /// Only after a successful probe does it add the registration to the list, create its
        /// buffer and persist it. A failed probe returns Guid.Empty with success false and stores
        /// nothing. The older registrations for that URL stay removed either way.
        /// </summary>
        public async Task<RegisterCallbackResult> TryRegisterCallback(RegisterCallbackRequest registerCallbackRequest)
        {
            RegisterCallbackResult ret;
            Uri uri;
            if (!Uri.TryCreate(registerCallbackRequest.CallbackUrl, UriKind.RelativeOrAbsolute, out uri) || uri?.Scheme != Uri.UriSchemeHttps)
            {
                _logger.Info(string.Format("Registration attempt with invalid callback Url: {0}", registerCallbackRequest.CallbackUrl));
                return new RegisterCallbackResult(Guid.Empty, registerCallbackRequest.CallbackUrl, new string[]{}, -1, registerCallbackRequest.SendEmptyNotificationAsHeartbeat, false, "Wrong Uri scheme. Uri scheme has to be https");
            }

            var doubles = _receipients.Where(registration => registration.CallbackUrl.Equals(registerCallbackRequest.CallbackUrl, StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (doubles.Any())
            {
                _logger.Info(string.Format("url {0} is already registered. I replace the subscriptions.", registerCallbackRequest.CallbackUrl));
                foreach (var r in doubles)
                {
                    TryUnregisterCallback(r.Guid);
                }
            }

            // Intersect already yields distinct names. When none of the requested names is valid,
            // the registration still succeeds, but with an empty type list it never matches any
            // entity event.
            var typesToRegister = registerCallbackRequest.EntityTypes.Intersect(ValidEntityTypes.GetNames()).Distinct().ToArray();
            var sessionGuid = Guid.NewGuid();

            var registeredCallback = new RegisteredCallback(
                sessionGuid, 
                registerCallbackRequest.CallbackUrl, 
                typesToRegister, 
                registerCallbackRequest.SendEmptyNotificationAsHeartbeat, 
                registerCallbackRequest.RetentionTime,
                registerCallbackRequest.NotificationIntervalInMsec, 
                registerCallbackRequest.BufferSize,
                registerCallbackRequest.AuthenticationMethod,
                registerCallbackRequest.AuthenticationCredentials == null ? null : Encrypt.EncryptString(registerCallbackRequest.AuthenticationCredentials, sessionGuid.ToString()));
            // The probe runs before any lock is taken because it can block for up to the 30 s
            // request timeout.
            var initialCallFeedback = await TrySendInitialMessage(registeredCallback);
            lock (_receipientsLock)
            {
                if (initialCallFeedback.Succeeded)
                {
                    _receipients.Add(registeredCallback);
                }
                else
                {
                    return new RegisterCallbackResult(Guid.Empty, registeredCallback.CallbackUrl, new string[]{}, -1, false, false, "Initial callback failed. Registration did not succeed. " + initialCallFeedback.FailReasons?.Aggregate(String.Empty, (s, s1) => $"{s}{Environment.NewLine}{s1}"));
                }
            }
            
            lock (_notificationsLock)
            {
                // The buffer capacity is the requested BufferSize. The event handler reads that
                // same value through GuidQueueLengthPair.
                _bufferedNotifications.Add(sessionGuid, new CircularBuffer<EntityChangedNotification>(registeredCallback.BufferSize));
            }
            // The registration is persisted only after the in-memory list and buffer exist.
            _gateway.PersistRegisteredCallback(registeredCallback);
            _logger.Info(string.Format("Added registration:{0}{1}", Environment.NewLine, registeredCallback.ToJsonString(true)));
            ret = new RegisterCallbackResult(sessionGuid, registeredCallback.CallbackUrl, typesToRegister, registeredCallback.NotificationIntervalInMsec, registeredCallback.SendEmptyNotificationAsHeartbeat, true, string.Empty);
            return ret;
        }

        /// <summary>
        /// Removes the persisted record, the HttpClient, the list entry and the buffer. It is
        /// called by callers, on 409 replies, and when the same URL registers again. An unknown
        /// Guid finds no instance, so the store and the list are left untouched. The buffer removal
        /// uses sessionId directly and therefore runs even when no registration matched.
        /// </summary>
        public void TryUnregisterCallback(Guid sessionId)
        {
            var instance = _receipients.FirstOrDefault(instance1 => instance1.Guid == sessionId);
            if (instance != null)
            {
                _gateway.RemoveSynchronisation(instance);
                _logger.Info(string.Format("Removed registration:{0}{1}", Environment.NewLine, instance.ToJsonString(true)));
            }
            lock (_receipientsLock)
            {
                // When no registration matched, instance is null and Contains returns false, so
                // instance.Guid is never dereferenced.
                if (_receipients.Contains(instance))
                {
                    if (_receipientClients.ContainsKey(instance.Guid))
                    {
                        var httpClient = _receipientClients[instance.Guid];
                        httpClient.CancelPendingRequests();
                        httpClient.Dispose();
                        _receipientClients.Remove(instance.Guid);
                    }
                    _receipients.Remove(instance);
                }
            }
            lock (_notificationsLock)
            {
                if (_bufferedNotifications.ContainsKey(sessionId))
                {
                    _bufferedNotifications.Remove(sessionId);
                }
            }
        }

        /// <summary>
        /// Returns true only while the Guid is in the live list; unregistering or pruning a
        /// registration makes it false.
        /// </summary>
        public bool IsCallbackValid(Guid sessionId)
        {
            lock (_receipientsLock)
            {
                return _receipients.Any(instance => instance.Guid == sessionId);
            }
        }

       

        /// <summary>
        /// Each pass refreshes every registration under the lock and drops from the store and the
        /// list those whose KeepAlive is false. It then sends to a snapshot outside the lock, so a
        /// slow endpoint does not block registration or event handling. Sends run one after
        /// another, so one unreachable endpoint can delay all the others by up to 30 s. An
        /// exception is logged and the loop carries on.
        /// </summary>
        private void DispatchEvents(CancellationToken cancellationToken)
        {
            var currentNotificationCounter = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                var now = DateTime.UtcNow;
                try
                {
                    List<RegisteredCallback> clientsToNotify;
                    DateTime utcNow;
                    lock (_receipientsLock)
                    {
                        _receipients.ForEach(registeredCallback => { registeredCallback.Refresh(); });
                        // KeepAlive is read after Refresh has run, so the removal decision
                        // reflects the current pass.
                        var recipientsToRemove = _receipients.Where(rcp => !rcp.KeepAlive).ToList();
                        for (int i = 0; i < recipientsToRemove.Count; i++)
                        {
                            var recipient = recipientsToRemove[i];
                            _logger.Info(string.Format("removing obsolete registration with callback URL: {0}", recipient.CallbackUrl));
                            _gateway.RemoveSynchronisation(recipient);
                            _receipients.Remove(recipient);
                        }
                        clientsToNotify = _receipients.ToList();
                    }
                    utcNow = DateTime.UtcNow;
                    
                    // iterate over copy so we can work outside the lock
                    foreach (var clientToNotify in clientsToNotify)
                    {
                        SendNotification(clientToNotify, utcNow);
                    }
                    // The counter cycles through 0 to 599 and is 0 once every 600 passes; with a
                    // 100 ms sleep that is about a minute plus the time spent sending.
                    currentNotificationCounter = (currentNotificationCounter + 1) % 600;
                    if (currentNotificationCounter == 0)
                    {
                        // persist registered callbacks into DB every minute
                        lock (_receipientsLock)
                        {
                            foreach (var callback in _receipients)
                            {
                                _gateway.PersistRegisteredCallback(callback);
                            }
                        }
                    }
                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
        }


        /// <summary>
        /// Runs on whatever thread raises OnEntityChanged. Under the recipients lock it collects
        /// the Guid and buffer size of every registration whose type names contain the event type's
        /// API name. It releases that lock and then appends the notification to each of those
        /// buffers under the notifications lock.
        /// </summary>
        private void HandleEntityChangedNotification(object sender, EntityChangedNotification notification)
        {
            try
            {
                _logger.Debug("received EntityChangedNotification");
                if (notification == null)
                {
                    _logger.Warn("received EntityChangedNotification is <null>");
                    return;
                }
                var notificationTypeName = notification.EntityType.ToApiName();
                List<GuidQueueLengthPair> ids;
                lock (_receipientsLock)
                {
                    // The buffer size travels with each Guid so that a missing buffer can be
                    // created without going back to _receipients.
                    ids = _receipients.Where(recipient => notificationTypeName.In(recipient.RegisteredTypes))
                        .Select(recipient => new GuidQueueLengthPair(recipient.Guid, recipient.BufferSize)).ToList();
                }
                lock (_notificationsLock)
                {
                    foreach (var pair in ids)
                    {
                        if (!_bufferedNotifications.ContainsKey(pair.Guid))
                        {
                            _bufferedNotifications.Add(pair.Guid, new CircularBuffer<EntityChangedNotification>(pair.MaxQueueLength));
                        }
                        _bufferedNotifications[pair.Guid].Add(notification);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error handling entitiy changed notification", ex);
            }
        }

        /// <summary>
        /// Takes a snapshot of the client's buffer, decides whether anything needs sending, and
        /// posts it. After a successful POST it removes exactly the sent items and keeps any that
        /// arrived during the call. A failed POST leaves the buffer as it was, so the items go out
        /// again on the next pass. isFull tells the client the buffer had reached capacity.
        /// Exceptions are written to the console only.
        /// </summary>
        private void SendNotification(RegisteredCallback clientToNotify ,DateTime utcNow)
        {
            HttpCallResult feedback = null;
            var isFull = false;
            try
            {
                List<EntityChangedNotification> notifications;
                EntityNotification payLoad;
                lock (_notificationsLock)
                {
                    if (!_bufferedNotifications.ContainsKey(clientToNotify.Guid))
                    {
                        return;
                    }
                    notifications = _bufferedNotifications[clientToNotify.Guid].Latest().ToList();
                    isFull = _bufferedNotifications[clientToNotify.Guid].IsFull;
                    if (isFull)
                    {
                        _logger.Warn(string.Format("Attention - notification queue for client {0} is full [capacity {1}] ", clientToNotify.Guid, clientToNotify.BufferSize));
                    }
                }
                // With an empty buffer, nothing is sent unless heartbeats are enabled, and even
                // then only when HasPendingNotification(utcNow) returns true.
                if (!notifications.Any())
                {
                    if (clientToNotify.SendEmptyNotificationAsHeartbeat)
                    {
                        if (!clientToNotify.HasPendingNotification(utcNow))
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }

                }
                // The last argument is 0 for regular sends, while the initial probe uses -1.
                payLoad = new EntityNotification(notifications.SafeCast(), clientToNotify.Guid, isFull, 0);
                _logger.Debug(string.Format("sending notification {0} to {1}", Dump(payLoad), clientToNotify.CallbackUrl));
                feedback = SendNotificationToCallback(clientToNotify, payLoad);
                // remove aggregated notifications only after callback is executed, otherwise keep them collecting
                if (feedback.Succeeded)
                {
                    lock (_notificationsLock)
                    {
                        var buffer = _bufferedNotifications[clientToNotify.Guid];
                        // For example, if the buffer held a and b when the snapshot was taken and
                        // c arrived during the POST, unsent is [c] and the buffer is refilled with
                        // c alone.
                        var unsent = buffer.Latest().Where(n => !notifications.Contains(n)).ToList();
                        buffer.Clear();
                        foreach (var n in unsent)
                        {
                            buffer.Add(n);
                        }
                    }
                }
                // The outcome is reported to the registration after every attempted send,
                // heartbeats included.
                clientToNotify.RefreshAfterCallback(feedback?.Succeeded ?? false);
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error calling {0} : {1}", clientToNotify.CallbackUrl, e.Message));
            }
        }

        /// <summary>
        /// Builds one group per entity (Guid, type string, change operation) joined by ", ";
        /// returns an empty string when Entities is null.
        /// </summary>
        private string Dump(EntityNotification payload)
        {
            var entities = string.Empty;
            if (payload.Entities != null)
            {
                entities = string.Join(", ", payload.Entities.Select(entity => string.Format("({0}, {1}, {2}", entity.Guid, entity.TypeString, entity.ChangeOperation)));
            }
            return entities;
        }

        /// <summary>
        /// Name mismatches, untrusted chains and missing certificates all make the request fail
        /// with a WebException.
        /// </summary>
        private bool ServerCertificateValidationCallback(Object objectToValidate, X509Certificate x509Certificate, X509Chain x509Chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            _logger.Debug("ServerCertificateValidationCallback");

            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

    }
}
