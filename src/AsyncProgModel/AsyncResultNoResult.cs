using System;
using System.Threading;

namespace Obrotro.Ica.Tools.AsyncProgModel
{
    /// <summary>
    /// The IAsyncResult of an operation that returns nothing: it is completed once, with the
    /// exception the operation ended with or null, and EndInvoke hands that exception back.
    /// </summary>
    public class AsyncResultNoResult : IAsyncResult
    {
        const int StatePending = 0;
        const int StateCompletedSynchronously = 1;
        const int StateCompletedAsynchronously = 2;

        readonly AsyncCallback _asyncCallback;
        readonly object _asyncState;
        readonly ManualResetEvent _asyncWaitHandle = new ManualResetEvent(false);
        int _completedState = StatePending;
        Exception _exception;

        public AsyncResultNoResult(AsyncCallback asyncCallback, object state)
        {
            _asyncCallback = asyncCallback;
            _asyncState = state;
        }

        public object AsyncState { get { return _asyncState; } }

        public WaitHandle AsyncWaitHandle { get { return _asyncWaitHandle; } }

        public bool CompletedSynchronously
        {
            get { return Thread.VolatileRead(ref _completedState) == StateCompletedSynchronously; }
        }

        public bool IsCompleted
        {
            get { return Thread.VolatileRead(ref _completedState) != StatePending; }
        }

        public void SetAsCompleted(Exception exception, bool completedSynchronously)
        {
            // Only the first completion counts; the exception is stored after that check so a
            // second call cannot replace it.
            var state = completedSynchronously ? StateCompletedSynchronously : StateCompletedAsynchronously;
            if (Interlocked.CompareExchange(ref _completedState, state, StatePending) != StatePending)
            {
                throw new InvalidOperationException("The operation has already completed.");
            }

            _exception = exception;
            _asyncWaitHandle.Set();
            if (_asyncCallback != null)
            {
                _asyncCallback(this);
            }
        }

        /// <summary>
        /// Waits until the operation has completed, then rethrows the exception it completed with.
        /// </summary>
        public void EndInvoke()
        {
            _asyncWaitHandle.WaitOne();
            if (_exception != null)
            {
                throw _exception;
            }
        }
    }
}
