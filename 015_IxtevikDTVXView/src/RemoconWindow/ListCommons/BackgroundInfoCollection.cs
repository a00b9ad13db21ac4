/*
 * Runs Action jobs one at a time on a worker thread that the constructor starts at once. Callers
 * add ordinary jobs with Enqueue and may set one priority job through PriorJob. Each pass of the
 * worker loop asks GetNextJob for the next job: the priority job first, which is then cleared,
 * otherwise the oldest queued job; with neither, the loop sleeps 100 ms. StopCollecting raises the
 * stop flag and waits for the thread to end.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixtevik.DTV_X.View.RemoconWindow.ListCommons
{
    public class BackgroundInfoCollection
    {
        /// <summary>
        /// Write-only; a new value replaces any priority job not yet taken, so of several quick
        /// assignments only the last one runs.
        /// </summary>
        public Action PriorJob
        {
            set
            {
                lock (m_priorJobLock)
                {
                    m_priorJob = value;
                }
            }
        }

        /// <summary>
        /// Read by the worker loop between jobs without a lock; once true the loop ends after the
        /// job that is running.
        /// </summary>
        private bool m_stop = false;
        private Thread m_thread = null;
        private Queue<Action> m_queue = new Queue<Action>();
        private object m_queueLock = new object();

        private Action m_priorJob = null;
        private object m_priorJobLock = new object();

        public BackgroundInfoCollection()
        {
            this.m_stop = false;
            this.m_thread = new Thread(CollectingProc);
            this.m_thread.Start();
        }

        public void Enqueue(Action job)
        {
            lock (this.m_queueLock)
            {
                m_queue.Enqueue(job);
            }
        }

        public void StopCollecting()
        {
            this.m_stop = true;
            if (this.m_thread != null)
            {
                this.m_stop = true;
                // The flag is checked only between jobs, so a long job delays this return; jobs
                // still in the queue are not run.
                while (this.m_thread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                this.m_thread.Join();
                this.m_thread = null;
            }
        }

        private Action GetNextJob()
        {
            lock (this.m_priorJobLock)
            {
                if (m_priorJob != null)
                {
                    var job = m_priorJob;
                    m_priorJob = null;
                    return job;
                }
            }

            lock (this.m_queueLock)
            {
                if (this.m_queue.Count == 0)
                {
                    return null;
                }
                else
                {
                    return m_queue.Dequeue();
                }
            }
        }

        private void CollectingProc()
        {
            while (this.m_stop == false)
            {
                var action = GetNextJob();
                if (action != null)
                {
                    // The job runs outside both locks, so it may itself call Enqueue or set
                    // PriorJob without blocking.
                    action();
                    continue;
                }
                Thread.Sleep(100);
            }
        }
    }
}
