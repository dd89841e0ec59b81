/*
 * Pairs an NHibernate session with its open transaction so that one commit or rollback, sync or
 * async, ends both, after which every further call throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Data.Management.NHibernate;

internal class TransactionContext
{
    private readonly ITransaction _transaction;
    private bool _isActive;

    public TransactionContext(ISession session, ITransaction transaction)
    {
        Session = session;
        _transaction = transaction;
        _isActive = true;
    }

    public ISession Session { get; }

    public async Task CommitAsync(CancellationToken cancellationToken)
    {
        AssertIsActive();
        await _transaction.CommitAsync(cancellationToken).ConfigureAwait(false);

        // Reached only if the commit did not throw; on failure the context stays active, so the
        // caller can still roll back.
        Dispose();
    }

    public async Task RollbackAsync(CancellationToken cancellationToken)
    {
        AssertIsActive();
        await _transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);

        Dispose();
    }

    public void Rollback()
    {
        AssertIsActive();
        _transaction.Rollback();

        Dispose();
    }

    public void Commit()
    {
        AssertIsActive();
        _transaction.Commit();

        Dispose();
    }

    private void Dispose()
    {
        // Cleared first, so the context is marked inactive even if disposing the transaction or
        // session throws.
        _isActive = false;
        _transaction.Dispose();
        Session.Dispose();
    }

    private void AssertIsActive()
    {
        if (!_isActive)
            throw new FenterixInvalidOperationException("The transaction context is inactive.");
    }
}
