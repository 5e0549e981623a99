// Part of the stand-in device: its UI thread. Work posted to it (the app's continuations, timers,
// BeginInvokeOnMainThread) runs one item at a time on one thread, as on Android's main looper.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace StandInDevice
{
    public class UiLoop : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private readonly BlockingCollection<Action> m_bcQueue = new BlockingCollection<Action>();
        private readonly List<Timer> m_lstTimers = new List<Timer>();
        private readonly Thread m_tThread;
        private readonly IDisposable m_dispListeners;
        private int m_intPending;
        private int m_intRequests;
        private DateTime m_dtLastWork = DateTime.UtcNow;

        /// <summary>
        /// Runs on the UI thread each time the queue empties.
        /// </summary>
        public event Action QueueEmptied;

        /// <summary>
        /// Exceptions the app did not catch; on Android each would end the app.
        /// </summary>
        public ConcurrentQueue<Exception> Crashes { get; } = new ConcurrentQueue<Exception>();

        public bool IsLoopThread => Thread.CurrentThread == m_tThread;

        public UiLoop()
        {
            // HTTP requests in flight count as work, so the device waits for the server's answers
            m_dispListeners = DiagnosticListener.AllListeners.Subscribe(this);
            m_tThread = new Thread(Run) { IsBackground = true, Name = "UI" };
            m_tThread.Start();
        }

        /// <summary>
        /// The base SynchronizationContext queues posted work to the thread pool, but this puts it
        /// on the single loop thread, in order.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        /// <summary>
        /// The base SynchronizationContext runs d at once on the calling thread. This runs it on
        /// the loop thread and blocks the caller until it finishes, or runs it directly when the
        /// caller is already on the loop.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });

        public void Enqueue(Action actWork)
        {
            Interlocked.Increment(ref m_intPending);
            try
            {
                m_bcQueue.Add(actWork);
            }
            catch (InvalidOperationException)
            {
                // once the device is off, work still arriving for it is dropped
                Interlocked.Decrement(ref m_intPending);
            }
        }

        public T Invoke<T>(Func<T> fnWork)
        {
            if (IsLoopThread)
            {
                return fnWork();
            }

            TaskCompletionSource<T> tcsResult = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() => { try { tcsResult.SetResult(fnWork()); } catch (Exception ex) { tcsResult.SetException(ex); } });
            return tcsResult.Task.GetAwaiter().GetResult();
        }

        public void StartTimer(TimeSpan tsInterval, Func<bool> fnCallback)
        {
            Timer tTimer = null;
            tTimer = new Timer(_ => Enqueue(() =>
            {
                if (!fnCallback())
                {
                    lock (m_lstTimers) { m_lstTimers.Remove(tTimer); }
                    tTimer.Dispose();
                }
            }), null, tsInterval, tsInterval);
            lock (m_lstTimers) { m_lstTimers.Add(tTimer); }
        }

        /// <summary>
        /// Idle: nothing queued, no request in flight, and no work for the quiet period.
        /// </summary>
        public bool IsIdle(TimeSpan tsQuiet)
        {
            return Volatile.Read(ref m_intPending) == 0 && Volatile.Read(ref m_intRequests) == 0 && DateTime.UtcNow - m_dtLastWork >= tsQuiet;
        }

        public void WaitIdle(TimeSpan tsLimit)
        {
            Stopwatch swWatch = Stopwatch.StartNew();
            while (!IsIdle(TimeSpan.FromMilliseconds(150)) && swWatch.Elapsed < tsLimit)
            {
                Thread.Sleep(20);
            }
        }

        public void Stop()
        {
            lock (m_lstTimers)
            {
                m_lstTimers.ForEach(t => t.Dispose());
                m_lstTimers.Clear();
            }
            m_dispListeners.Dispose();
            m_bcQueue.CompleteAdding();
        }

        private void Run()
        {
            SetSynchronizationContext(this);

            foreach (Action actWork in m_bcQueue.GetConsumingEnumerable())
            {
                try
                {
                    actWork();
                    if (m_bcQueue.Count == 0)
                    {
                        QueueEmptied?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    // The loop goes on with the next item after recording the exception, where
                    // Android's main looper would not.
                    Crashes.Enqueue(ex);
                }
                finally
                {
                    m_dtLastWork = DateTime.UtcNow;
                    Interlocked.Decrement(ref m_intPending);
                }
            }
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener dlListener)
        {
            if (dlListener.Name == "HttpHandlerDiagnosticListener")
            {
                dlListener.Subscribe(this, (string strName) => strName == "System.Net.Http.Request" || strName == "System.Net.Http.Response");
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> kvpEvent)
        {
            if (kvpEvent.Key == "System.Net.Http.Request")
            {
                Interlocked.Increment(ref m_intRequests);
            }
            else if (kvpEvent.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref m_intRequests);
                m_dtLastWork = DateTime.UtcNow;
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
    }
}
