using NHibernate;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Management.ActiveClients;

/// <summary> Provides methods to access the storage layer in the context of an active clients monitor. </summary>
public class ActiveClientsStorageService : IActiveClientsStorageService
{
    /// <summary> Initializes a new instance of the <see cref="ActiveClientsStorageService"/> class. </summary>
    /// <param name="sessionFactory">The client session factory.</param>
    /// <param name="loggerService">The <see cref="ILoggerService"/> to retrieve the <see cref="ILogger"></see>.</param>
    public ActiveClientsStorageService(INHibernateSessionFactory sessionFactory, ILoggerService loggerService)
    {
        _sessionFactory = sessionFactory;
        // The logger may stay null when no logger service is given, so every use below goes
        // through the null-conditional operator.
        _logger = loggerService?.GetLogger(typeof(ActiveClientsStorageService));
    }

    /// <summary> Gets the list of client IDs considered as new inactive clients. </summary>
    /// <returns>List of clientId's.</returns>
    public IList<string> GetNewInactiveClients()
    {
        IList<string> newInactiveClients;
        using (ISession session = _sessionFactory.GetNewSession())
        {
            ITransaction transaction = session.BeginTransaction();
            try
            {
                // The flagging update must run before the read in the same transaction, otherwise
                // the list would not include clients flagged by this call.
                IQuery inactiveUpdateQuery = GetNamedQuery(session: session, queryName: "UpdateInactiveClients");
                // The threshold is fixed at 1000 here and must match CleanupActiveClientsList, so
                // flagging and removal use the same limit.
                inactiveUpdateQuery.SetParameter("maxMissedPingCounter", 1000);
                inactiveUpdateQuery.ExecuteUpdate();

                // Get the list of new inactive clients.
                newInactiveClients = GetNamedQuery(session: session,
                                                   queryName: "GetNewInactiveClients")
                                    .List<string>();
                transaction.Commit();
            }
            catch (Exception exception)
            {
                // A failed commit or query is rolled back, logged and rethrown, so callers still
                // see the original exception.
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                _logger?.Warn(message: exception);

                throw;
            }
        }

        // Only reached after a successful commit; on failure the method throws and returns
        // nothing.
        return newInactiveClients;
    }

    /// <summary>
    /// Sets the given client ID as active.
    /// If there is no client with the given ID, a new active client will be created automatically.
    /// If there is a inactive client with the given ID based on a missed ping counter threshold, the
    /// client will be set to active.
    /// </summary>
    /// <param name="clientId">The client ID to be considered as active.</param>
    /// <param name="initialPingCounterValue">
    /// A value greater than zero used to indicate the maximum amount of missed pings that can be skipped by this client.
    /// The next time GetNewInactiveClients is called, any client missing this amount of pings or more will be considered as inactive.
    /// In consequence, this value indicates the number of seconds this client will be considered inactive after not pinging again,
    /// given that GetNewInactiveClients is called every 1 second.
    /// </param>
    /// <returns>False if the client is already considered as active, otherwise true.</returns>
    public bool SetAsActive(string clientId, int initialPingCounterValue)
    {
        bool returnValue;

        using (ISession session = _sessionFactory.GetNewSession())
        {
            ITransaction transaction = session.BeginTransaction();

            try
            {
                // First refresh the client if he was already in the system as active
                if (GetNamedQuery(session: session,
                                  queryName: "SetActiveClientAsActive",
                                  clientId: clientId,
                                  initialPingCounterValue: initialPingCounterValue)
                   .ExecuteUpdate() <= 0)
                {
                    // Set the client as active if he was already in the system as inactive
                    if (GetNamedQuery(session: session,
                                      queryName: "SetInactiveClientAsActive",
                                      clientId: clientId,
                                      initialPingCounterValue: initialPingCounterValue)
                       .ExecuteUpdate() <= 0)
                    {
                        // Insert a new active client if no query results were updated
                        GetNamedQuery(session: session,
                                      queryName: "InsertNewActiveClient",
                                      clientId: clientId,
                                      initialPingCounterValue: initialPingCounterValue)
                       .ExecuteUpdate();
                    }

                    // True means the client was not active before this call, whether it was
                    // reactivated or newly inserted.
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }

                // All three steps share one transaction, so a failure in any of them leaves the
                // client table unchanged.
                transaction.Commit();
            }
            catch (Exception exception)
            {
                transaction?.Rollback();
                _logger?.Warn(message: exception);
                throw;
            }

            return returnValue;
        }
    }

    /// <summary> Removes all clients considered inactive. </summary>
    public virtual void CleanupActiveClientsList()
    {
        // Uses the same 1000 threshold as the inactivity update in GetNewInactiveClients.
        RemoveClientsAboveMissedPingCounterThreshold(missedPingCounterThreshold: 1000);
    }

    /// <summary> Removes all clients regardless of their activity. </summary>
    public virtual void RemoveAllClients()
    {
        // int.MinValue is passed as the threshold so that every ping counter is above it and all
        // rows are removed.
        RemoveClientsAboveMissedPingCounterThreshold(missedPingCounterThreshold: int.MinValue);
    }

    /// <summary> Creates an <see cref="IQuery"/> for a named query. </summary>
    /// <param name="session">An open session to work on.</param>
    /// <param name="queryName">The name of the named query.</param>
    /// <returns>An <see cref="IQuery"/>.</returns>
    protected virtual IQuery GetNamedQuery(ISession session, string queryName)
    {
        return session.GetNamedQuery(queryName: queryName);
    }

    /// <summary> Creates an <see cref="IQuery"/> for a named query. </summary>
    /// <param name="session">An open session to work on.</param>
    /// <param name="queryName">The name of the named query.</param>
    /// <param name="clientId">Parameter for the named query.</param>
    /// <param name="initialPingCounterValue">Value of the initial ping.</param>
    /// <returns>An <see cref="IQuery"/>.</returns>
    protected virtual IQuery GetNamedQuery(ISession session, string queryName, string clientId, int initialPingCounterValue)
    {
        // The two-argument overload is virtual, so a derived class that overrides it also changes
        // query creation here.
        IQuery query = GetNamedQuery(session: session, queryName: queryName);
        query.SetParameter("clientId", clientId);
        query.SetParameter("initialPingCounterValue", initialPingCounterValue);
        return query;
    }

    /// <summary>
    /// Removes all clients considered inactive based on the number of missed pings.
    /// <param name="missedPingCounterThreshold">Value targeting which ping is considered missing.</param>
    /// </summary>
    private void RemoveClientsAboveMissedPingCounterThreshold(int missedPingCounterThreshold)
    {
        using (ISession session = _sessionFactory.GetNewSession())
        {
            ITransaction transaction = session.BeginTransaction();
            try
            {
                IQuery query = GetNamedQuery(session: session, queryName: "CleanupActiveClientsList");
                query.SetParameter("maxMissedPingCounter", missedPingCounterThreshold);
                query.ExecuteUpdate();

                transaction.Commit();
            }
            catch (Exception exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                _logger?.Warn(message: exception);

                throw;
            }
        }
    }

    private readonly INHibernateSessionFactory _sessionFactory;

    private readonly ILogger _logger;
}
