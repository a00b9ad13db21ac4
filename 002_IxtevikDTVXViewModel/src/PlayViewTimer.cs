/*
 * Runs the assigned PlayTimerCallBack asynchronously through BeginInvoke and passes it a
 * ManualResetEvent, which StopTimer signals to ask it to end. The stored IAsyncResult alone marks
 * a running timer, so StartTimer refuses a second start until StopTimer clears it. PlayTimer must
 * be set first, or StartTimer only logs an error.
 */
using Ixtevik.Tracer;
using System;
using System.Threading;

namespace Ixtevik.DTV_X.ViewModel
{
    public class PlayViewTimer : IDisposable
    {
        private const string LOG_TAG = "[VM:PlayViewTimer]";

        /// <summary>
        /// Milliseconds StopTimer waits for the callback to finish; the wait result is ignored, so
        /// the callback may still be running after StopTimer returns.
        /// </summary>
        private const int WAIT_TIMER_STOP_TIMEOUT = 1;

        private PlayTimerCallBack m_playTimer;
        public PlayTimerCallBack PlayTimer
        {
            get { return m_playTimer; }
            set { m_playTimer = value; }
        }

        public bool IsPlayTimerActive
        {
            get { return m_iAsyncResult == null ? false : true; }
        }

        private EventWaitHandle m_waitHandle;
        private IAsyncResult m_iAsyncResult;

        private bool isDisposed;

        public void StartTimer()
        {
            AppTrace.Info("Enter StartTimer", LOG_TAG);

            if (m_playTimer == null)
            {
                AppTrace.Error("StartTimer, Unset delegate.", LOG_TAG);
                return;
            }
            if (m_iAsyncResult != null)
            {
                AppTrace.Info("StartTimer, Already started.", LOG_TAG);
                return;
            }
            // A new unsignalled event is made on each start, so an earlier stop signal cannot end
            // the new run.
            m_waitHandle = new ManualResetEvent(false);
            m_iAsyncResult = m_playTimer.BeginInvoke(m_waitHandle, null, null);

            AppTrace.Info("Leave StartTimer", LOG_TAG);
        }

        public void StopTimer()
        {
            AppTrace.Info("Enter StopTimer", LOG_TAG);
            if (m_iAsyncResult == null)
            {
                AppTrace.Info("Leave StopTimer, Already stopped.", LOG_TAG);
                return;
            }
            m_waitHandle.Set();
            m_iAsyncResult.AsyncWaitHandle.WaitOne(WAIT_TIMER_STOP_TIMEOUT, false);
            m_iAsyncResult = null;

            AppTrace.Info("Leave StopTimer.", LOG_TAG);
        }

        public void Dispose()
        {
            this.OnDispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose(bool disposing)
        {
            if (!this.isDisposed)
            {
            }
            this.isDisposed = true;
        }
    }
}
