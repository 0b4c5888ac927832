using System.Collections.Generic;
using System.Threading;

namespace SelviZa.Launcher.Services
{
    /// <summary>
    /// A parameterless call marshalled to the UI thread with Control.BeginInvoke.
    /// </summary>
    public delegate void TypeSyncCallParameter();

    /// <summary>
    /// A worker thread that runs DoThreadJob for each queued job, in order.
    /// </summary>
    public abstract class ThreadBase<T>
    {
        private readonly Queue<T> mJobs = new Queue<T>();
        private Thread mThread;
        private int mBusy;

        public abstract void DoThreadJob(T buffer);

        /// <summary>
        /// True while a job is queued or running.
        /// </summary>
        public bool IsBusy
        {
            get { lock (mJobs) return mJobs.Count > 0 || mBusy > 0; }
        }

        public void AddJob(T job)
        {
            lock (mJobs)
            {
                mJobs.Enqueue(job);
                if (mThread == null)
                {
                    mThread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
                    mThread.Start();
                }
                Monitor.Pulse(mJobs);
            }
        }

        private void Run()
        {
            while (true)
            {
                T job;
                lock (mJobs)
                {
                    while (mJobs.Count == 0) Monitor.Wait(mJobs);
                    job = mJobs.Dequeue();
                    mBusy++;
                }
                try { DoThreadJob(job); }
                finally { lock (mJobs) mBusy--; }
            }
        }
    }
}
