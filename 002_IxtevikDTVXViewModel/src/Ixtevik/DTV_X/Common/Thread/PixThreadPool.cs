/*
 * Runs one delegate, with or without an argument, on a .NET thread-pool thread and lets callers
 * poll whether it is running or block until it ends. Either constructor stores the delegate in a
 * private TaskInfo record. Start creates a fresh event and queues ThreadProc with that record, so
 * Start must precede any wait. ThreadProc runs the delegate, clears IsAlive and signals the event.
 */
using System;
using System.Threading;

namespace Ixtevik.DTV_X.Common.Thread
{
    public class PixThreadPool
    {
        private TaskInfo taskInfo_;

        /// <summary>
        /// False before Start, during the gap until a pool thread picks up the work, and after the
        /// delegate returns.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                bool ret = false;
                if (null != this.taskInfo_)
                {
                    ret = this.taskInfo_.IsAlive;
                }
                return ret;
            }
        }

        public PixThreadPool(Action<object> action, object args)
        {
            this.taskInfo_ = new TaskInfo()
            {
                Action = null,
                ActionWithArgs = action,
                Args = args,
                IsAlive = false,
                IsSuccess = false,
            };
        }

        public PixThreadPool(Action action)
        {
            this.taskInfo_ = new TaskInfo()
            {
                Action = action,
                ActionWithArgs = null,
                Args = null,
                IsAlive = false,
                IsSuccess = false,
            };
        }

        /// <summary>
        /// Event is null until this runs, so WaitOne and Abort need Start first; each Start gives a
        /// new unsignaled event.
        /// </summary>
        public void Start()
        {
            WaitCallback taskProc = new WaitCallback(this.ThreadProc);

            this.taskInfo_.Event = new AutoResetEvent(false);
            ThreadPool.QueueUserWorkItem(taskProc, this.taskInfo_);
        }

        public bool WaitOne()
        {
            bool ret = false;

            if (null != this.taskInfo_)
            {
                // This is an AutoResetEvent, so a Set releases one waiter and then resets. It is set
                // again after a successful wait so later waits after completion return at once.
                ret = this.taskInfo_.Event.WaitOne();
                if (ret)
                {
                    this.taskInfo_.Event.Set();
                }
            }

            return ret;
        }

        public bool WaitOne(int millisecondsTimeout)
        {
            bool ret = false;

            if (null != this.taskInfo_)
            {
                ret = this.taskInfo_.Event.WaitOne(millisecondsTimeout);
                if (ret)
                {
                    this.taskInfo_.Event.Set();
                }
            }
            
            return ret;
        }

        public bool Abort()
        {
            // Blocks exactly like WaitOne() until the queued delegate has returned, and returns
            // that result.
            return WaitOne();
        }

        private void ThreadProc(object state)
        {
            TaskInfo taskInfo = (TaskInfo)state;

            taskInfo.IsAlive = true;

            try
            {
                // ActionWithArgs is tried first; with neither delegate set the run still counts as
                // a success.
                if (null != taskInfo.ActionWithArgs)
                {
                    taskInfo.ActionWithArgs(taskInfo.Args);
                }
                else if (null != taskInfo.Action)
                {
                    taskInfo.Action();
                }
                taskInfo.IsSuccess = true;
            }
            catch (Exception)
            {
                // An exception is swallowed into IsSuccess = false, so the event below is still
                // set and waiters are released.
                taskInfo.IsSuccess = false;
            }

            taskInfo.IsAlive = false;

            taskInfo.Event.Set();
        }

        private class TaskInfo
        {
            public Action<object> ActionWithArgs { get; set; }
            public Action Action { get; set; }
            public object Args { get; set; }
            public AutoResetEvent Event { get; set; }
            public bool IsAlive { get; set; }
            public bool IsSuccess { get; set; }
        }
    }
}
