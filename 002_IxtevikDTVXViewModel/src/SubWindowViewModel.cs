/*
 * Owns the view models for a sub window's contents list, reservation list, program list and custom
 * reservation, each built with this object as its parent. It also relays events between them and
 * the main window view model. The multiple-selection progress view model is read, replaced and
 * stopped only while holding MainWindowViewModel.s_syncModel, the lock shared with the main
 * window, so these steps cannot interleave with other code holding that lock. Completion of a
 * multiple-selection task is forwarded to the OnMultipleSelectionTaskCompleted callback, and a
 * close request calls the main window's OnCloseWindow.
 */
using System;
using System.Windows;

using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Config;
using Ixtevik.Common;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// View Model of SubWindow
    /// </summary>
    public class SubWindowViewModel : WorkspaceViewModel
    {

        #region Member variables

        private const string TraceTag = "[VM:SubWindow]";

        private MainWindowViewModel m_mainWindowViewModel;
        private ContentsListViewModel m_contentsListViewModel;
        private ReservationListViewModel m_reservationListViewModel;
        private ProgramListViewModel m_programListViewModel;
        private CustomReservationViewModel m_customReservationViewModel;
        private MultipleSelectionProgressViewModel m_multipleSelectionProgressViewModel;

        /// <summary>
        /// Delegate for MultipleSelectionTaskCompleted event
        /// </summary>
        public Action<MultipleSelectionTaskType> OnMultipleSelectionTaskCompleted;

        /// <summary>
        /// Guards OnDispose so the child view models are disposed at most once.
        /// </summary>
        private bool isDisposed;

        #endregion

        #region Properties

        public MainWindowViewModel MainWindowViewModel => m_mainWindowViewModel;

        public ContentsListViewModel ContentsListViewModel => m_contentsListViewModel;

        public ReservationListViewModel ReservationListViewModel => m_reservationListViewModel;

        public ProgramListViewModel ProgramListViewModel => m_programListViewModel;

        public CustomReservationViewModel CustomReservationViewModel => m_customReservationViewModel;

        public MultipleSelectionProgressViewModel MultipleSelectionProgressViewModel
        {
            get
            {
                // Locking on the shared s_syncModel object keeps this read from overlapping a
                // replacement or a running StopMultipleSelectionTask.
                lock (Ixtevik.DTV_X.ViewModel.MainWindowViewModel.s_syncModel)
                {
                    return m_multipleSelectionProgressViewModel;
                }
            }
            set
            {
                lock (Ixtevik.DTV_X.ViewModel.MainWindowViewModel.s_syncModel)
                {
                    if (m_multipleSelectionProgressViewModel != value)
                    {
                        m_multipleSelectionProgressViewModel = value;
                    }
                }
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Constructor
        /// </summary>
        public SubWindowViewModel(MainWindowViewModel mainWindowViewModel)
        {
            m_mainWindowViewModel = mainWindowViewModel;

            m_contentsListViewModel = new ContentsListViewModel(this);
            m_reservationListViewModel = new ReservationListViewModel(this);
            m_programListViewModel = new ProgramListViewModel(this);
            m_customReservationViewModel = new CustomReservationViewModel(this);

            // ウィンドウを閉じようとした時
            RequestClose += SubWindowViewModel_RequestClose;
        }
        #endregion

        protected override void OnDispose(bool disposing)
        {
            // The base class is disposed first on every call, and the flag below only guards
            // disposal of the children.
            base.OnDispose(disposing);
            if (this.isDisposed == false)
            {
                if (disposing)
                {
                    // Only the contents and reservation list view models are disposed here.
                    // Clearing the callback drops the reference to its subscriber.
                    m_contentsListViewModel.Dispose();
                    m_reservationListViewModel.Dispose();

                    this.OnMultipleSelectionTaskCompleted = null;
                }
            }
            // Set even when disposing is false, so a later call with disposing true skips the
            // children.
            isDisposed = true;
        }
        /// <summary>
        /// Multiple Selection Task停止
        /// </summary>
        /// <param name="isForce">強制停止?</param>
        /// <returns>int</returns>
        public int StopMultipleSelectionTask(bool isForce)
        {
            AppTrace.Debug("Enter StopMultipleSelectionTask", TraceTag);
            // Holding the lock during StopTask keeps the progress view model from being replaced
            // while it is being stopped.
            lock (Ixtevik.DTV_X.ViewModel.MainWindowViewModel.s_syncModel)
            {
                // With no progress view model, nothing is stopped and the method returns 0.
                if (this.m_multipleSelectionProgressViewModel != null)
                {
                    // Multiple Selection Task停止
                    int errStopTask = this.m_multipleSelectionProgressViewModel.StopTask(isForce);
                    // A failure code from StopTask is returned unchanged, without the exit trace.
                    // Any success code reaches the caller as 0.
                    if (!PixResult.IsSuccess(errStopTask))
                    {
                        AppTrace.Debug($"StopMultipleSelectionTask: errStopTask = {errStopTask}", TraceTag);
                        return errStopTask;
                    }
                }
            }
            AppTrace.Debug("Exit StopMultipleSelectionTask", TraceTag);
            return 0;
        }
        /// <summary>
        /// MultipleSelectionProgressView処理完了
        /// </summary>
        /// <param name="multipleSelectionProgressViewModel">MultipleSelectionProgressViewModel</param>
        /// <param name="taskCompleteErrorCode">完了要因</param>
        internal void MultipleSelectionTaskCompleted(MultipleSelectionProgressViewModel multipleSelectionProgressViewModel, TaskCompleteErrorCode taskCompleteErrorCode)
        {
            // taskCompleteErrorCode is only written to the trace; the callback receives just the
            // task type of the given view model.
            AppTrace.Debug($"Enter MultipleSelectionTaskCompleted, taskCompleteErrorCode = {taskCompleteErrorCode}", TraceTag);
            if (multipleSelectionProgressViewModel == null)
            {
                AppTrace.Debug("MultipleSelectionTaskCompleted: multipleSelectionProgressViewModel == null", TraceTag);
                return;
            }

            AppTrace.Debug($"MultipleSelectionTaskCompleted: MultipleSelectionTaskType = {multipleSelectionProgressViewModel.MultipleSelectionTaskType}", TraceTag);
            // With no callback assigned, the completion is traced and then dropped.
            if (this.OnMultipleSelectionTaskCompleted == null)
            {
                AppTrace.Debug("MultipleSelectionTaskCompleted: this.OnMultipleSelectionTaskCompleted == null", TraceTag);
                return;
            }
            //タスク完了
            this.OnMultipleSelectionTaskCompleted(multipleSelectionProgressViewModel.MultipleSelectionTaskType);

            AppTrace.Debug("Exit MultipleSelectionTaskCompleted", TraceTag);
        }

        #region SubWindowViewModel_RequestClose

        /// <summary>
        /// ウィンドウが閉じようとした時
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        void SubWindowViewModel_RequestClose(object sender, EventArgs e)
        {
            // Closing is handed to the main window view model; this handler is subscribed to
            // RequestClose in the constructor.
            m_mainWindowViewModel.OnCloseWindow();
        }
        #endregion
    }
}
