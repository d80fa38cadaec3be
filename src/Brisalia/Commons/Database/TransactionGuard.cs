/*
 * Runs a unit of database work and runs it again when it fails with a SQL Server error classed as
 * a deadlock or snapshot update conflict, up to a fixed number of attempts. The synchronous, async
 * and async-with-result variants share one shape. Each searches the thrown exception and its inner
 * exceptions for a SqlException; on a retryable one it counts the attempt, waits a growing
 * randomized delay and loops. Any other exception propagates at once, and when attempts run out
 * the last retryable exception is rethrown. The action must be safe to run again from the start,
 * since a failed attempt is simply repeated.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Common.Logging;
using Brisalia.Commons.Database;

namespace Brisalia.Commons.Database;

public static class TransactionGuard
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(TransactionGuard));

    /// <summary>
    ///     retries the actions if sql transaction was deadlocked
    ///     caller should use READ COMMITTED as isolation level only !
    /// </summary>
    public static void RunGuardedTransaction(string name, Action action, int maxRetries = 30, Action<int> retryWaitFunction = null)
    {
        // One Random per call supplies the jitter for every wait in that call.
        var rnd = new Random();
        var retryCount = 0;
        Exception exception = null;
        while (retryCount < maxRetries)
        {
            if (retryCount != 0)
            {
                _logger.WarnFormat("transaction deadlocked: '{0}' {1} / {2}", name, retryCount, maxRetries);
                retryWaitFunction?.Invoke(retryCount);
            }
            try
            {
                _logger.DebugFormat("begin of transaction: '{0}'", name);
                action.Invoke();
                _logger.DebugFormat("end of transaction: '{0}'", name);
            }
            catch (AggregateException ex)
            {
                var handled = false;

                // Handle runs the predicate on every inner exception and counts each retryable
                // one, so an aggregate holding two deadlocks advances retryCount by two. If any
                // inner exception is not retryable, Handle throws a new AggregateException of
                // those, which leaves this method.
                ex.Handle(innerEx =>
                {
                    var sqlEx = FindSqlException(innerEx);
                    if (sqlEx != null && IsDeadLockException(sqlEx))
                    {
                        exception = ex;
                        retryCount++;
                        handled = true;
                        return true;
                    }
                    return false;
                });

                if (handled)
                {
                    SleepByRetryCountWithRandomDelay(retryCount, rnd);
                }
                // Reached with retries pending only when every inner exception was retryable,
                // since otherwise Handle has already thrown.
                continue;
            }
            catch (Exception e)
            {
                var sqlEx = FindSqlException(e);
                if (sqlEx != null && IsDeadLockException(sqlEx))
                {
                    exception = e;
                    retryCount++;
                    // The wait also follows the final failed attempt, before the loop ends and the
                    // exception is rethrown.
                    SleepByRetryCountWithRandomDelay(retryCount, rnd);
                    continue;
                }

                throw;
            }

            // Success leaves the loop. exception may still hold an earlier failure, but it is not
            // thrown because retryCount is then below maxRetries.
            break;
        }
        if (retryCount >= maxRetries && exception != null)
        {
            _logger.ErrorFormat("Transaction failed with '{0}' rethrowing...", exception, exception.Message);
            throw exception;
        }
    }

    /// <summary>
    ///     retries the actions if sql transaction was deadlocked
    ///     caller should use READ COMMITTED as isolation level only !
    /// </summary>
    public static async Task RunGuardedTransactionAsync(string name, Func<Task> action, int maxRetries = 30)
    {
        var rnd = new Random();
        var retryCount = 0;
        Exception exception = null;
        while (retryCount < maxRetries)
        {
            if (retryCount != 0)
            {
                _logger.WarnFormat("transaction deadlocked: '{0}' {1} / {2}", name, retryCount, maxRetries);
            }
            try
            {
                _logger.DebugFormat("begin of transaction: '{0}'", name);
                await action.Invoke().ConfigureAwait(false);
                _logger.DebugFormat("end of transaction: '{0}'", name);
                // Returning from inside the try is the only success exit.
                return;
            }
            catch (AggregateException ex)
            {
                var handled = false;

                ex.Handle(innerEx =>
                {
                    var sqlEx = FindSqlException(innerEx);
                    if (sqlEx != null && IsDeadLockException(sqlEx))
                    {
                        exception = ex;
                        retryCount++;
                        handled = true;
                        return true;
                    }
                    return false;
                });

                if (handled)
                {
                    await DelayByRetryCountWithRandomDelay(retryCount, rnd).ConfigureAwait(false);
                    continue;
                }
            }
            catch (Exception e)
            {
                var sqlEx = FindSqlException(e);
                if (sqlEx != null && IsDeadLockException(sqlEx))
                {
                    exception = e;
                    retryCount++;
                    await DelayByRetryCountWithRandomDelay(retryCount, rnd).ConfigureAwait(false);
                    continue;
                }

                throw;
            }
        }

        if (retryCount >= maxRetries && exception != null)
        {
            _logger.ErrorFormat("Transaction failed with '{0}' rethrowing...", exception, exception.Message);
            throw exception;
        }
    }

    /// <summary>
    ///     retries the actions if sql transaction was deadlocked
    ///     caller should use READ COMMITTED as isolation level only !
    /// </summary>
    public static async Task<T> RunGuardedTransactionWithResultAsync<T>(string name, Func<Task<T>> action,
        int maxRetries = 30)
    {
        var rnd = new Random();
        var retryCount = 0;
        // Increments the shared retryCount and reports whether another attempt is allowed. With
        // maxRetries 3, the first and second failures return true, and the third logs and returns
        // false.
        Func<Exception, bool> shouldRepeat = ex =>
        {
            retryCount++;
            if (retryCount == maxRetries)
            {
                _logger.ErrorFormat("Transaction failed with '{0}' rethrowing...", ex, ex.Message);
                return false;
            }

            return true;
        };
        while (retryCount < maxRetries)
        {
            if (retryCount != 0)
            {
                _logger.WarnFormat("transaction deadlocked: '{0}' {1} / {2}", name, retryCount, maxRetries);
            }
            try
            {
                _logger.DebugFormat("begin of transaction: '{0}'", name);
                try
                {
                    return await action.Invoke().ConfigureAwait(false);
                }
                finally
                {
                    // Logged on failure too, since it runs in finally.
                    _logger.DebugFormat("end of transaction: '{0}'", name);
                }
            }
            catch (AggregateException ex)
            {
                SqlException handledEx = null;

                ex.Handle(innerEx =>
                {
                    var sqlEx = FindSqlException(innerEx);
                    if (sqlEx != null && IsDeadLockException(sqlEx))
                    {
                        handledEx = sqlEx;
                        return true;
                    }
                    return false;
                });

                if (handledEx != null)
                {
                    // The bare throw rethrows the original AggregateException, not the extracted
                    // SqlException.
                    if (!shouldRepeat(handledEx))
                        throw;
                    await DelayByRetryCountWithRandomDelay(retryCount, rnd).ConfigureAwait(false);
                }
                else
                    throw;
            }
            catch (Exception e)
            {
                var sqlEx = FindSqlException(e);
                if (sqlEx != null && IsDeadLockException(sqlEx))
                {
                    if (!shouldRepeat(sqlEx))
                        throw;
                    await DelayByRetryCountWithRandomDelay(retryCount, rnd).ConfigureAwait(false);
                }
                else
                {
                    throw;
                }
            }
        }

        // Reached only when maxRetries is 0 or less: every other pass returns, throws, or
        // continues with retryCount below maxRetries.
        throw new NotImplementedException("Unreachable path");
    }

    /// <summary>
    /// The wait in milliseconds is 50, plus 25 per retry capped at 500, plus 0 to 99 at random.
    /// Retry 1 waits 75 to 174, and from retry 20 on the wait stays at 550 to 649. The random part
    /// spreads out retries of transactions that failed together.
    /// </summary>
    private static async Task DelayByRetryCountWithRandomDelay(int retryCount, Random rnd) => await Task.Delay(50 + Math.Min(retryCount * 25, 500) + rnd.Next(100)).ConfigureAwait(false);

    /// <summary>
    /// Blocking twin of DelayByRetryCountWithRandomDelay, with the same timing.
    /// </summary>
    private static void SleepByRetryCountWithRandomDelay(int retryCount, Random rnd) => System.Threading.Thread.Sleep(50 + Math.Min(retryCount * 25, 500) + rnd.Next(100));

    /// <summary>
    /// Retryable when the error number is 1205 or 3960, or when the message contains the snapshot
    /// update-conflict text.
    /// </summary>
    private static bool IsDeadLockException(SqlException ex) =>
        ex.Number == 1205 ||
        ex.Number == 3960 ||
        ex.Message.Contains("Snapshot isolation transaction aborted due to update conflict");

    /// <summary>
    /// Walks the InnerException chain and returns the outermost SqlException, or null. For an
    /// AggregateException only InnerException, its first inner exception, is followed.
    /// </summary>
    private static SqlException FindSqlException(Exception ex)
    {
        if (ex is SqlException sqlException)
        {
            return sqlException;
        }

        //lets dig into the inner exception
        if (ex.InnerException != null)
        {
            if (ex.InnerException is SqlException sqlExceptionNested)
            {
                return sqlExceptionNested;
            }

            return FindSqlException(ex.InnerException);
        }

        return null;
    }
}
