/*
 * Lazily starts an asynchronous factory once and lets callers await the instance directly through
 * the shared task. A run that throws is discarded, so the next await starts the factory again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System.Threading
{
    public class AsyncLazy<T> : Lazy<Task<T>>
    {
        private readonly object _mutex;
        private readonly Func<Task<T>> _factory;
        private Lazy<Task<T>> _instance;

        public AsyncLazy(Func<Task<T>> factory) : base(factory)
        {
            _mutex = new object();
            // The wrapped factory is the one reused on reset, so every later attempt keeps the
            // retry behavior.
            _factory = RetryOnFailure(factory);
            _instance = new Lazy<Task<T>>(_factory);
        }

        private Func<Task<T>> RetryOnFailure(Func<Task<T>> factory)
        {
            return async () =>
            {
                try
                {
                    return await factory.Invoke().ConfigureAwait(false);
                }
                catch
                {
                    lock (_mutex)
                    {
                        // Swapping in a fresh Lazy means awaits that begin after the failure start
                        // a new run, while callers already holding the failed task still see the
                        // exception.
                        _instance = new Lazy<Task<T>>(_factory);
                    }
                    throw;
                }
            };
        }

        private Task<T> Task
        {
            get
            {
                // The lock keeps this read consistent with a concurrent swap after a failure.
                lock (_mutex)
                {
                    return _instance.Value;
                }
            }
        }

        public TaskAwaiter<T> GetAwaiter() => Task.GetAwaiter();
    }
}
