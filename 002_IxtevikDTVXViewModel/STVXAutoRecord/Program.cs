using System;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.AutoRecord
{
    /// <summary>
    /// The auto-reservation helper that AutoRecordReserveTask (External mode) starts beside the TV
    /// program as "STVXAutoRecord &lt;conditionId&gt; &lt;taskType&gt;": it starts the model as a slave,
    /// runs the task of that type for that condition in this process and exits when the task ends.
    /// Exit code: the task's TaskCompleteErrorCode, or -1 for bad arguments, -2 when the model does
    /// not come up.
    /// </summary>
    internal static class Program
    {
        /// <summary>How long the SDK may take to report its devices</summary>
        private const int INITIALIZE_TIMEOUT = 60000;

        private static int Main(string[] args)
        {
            int conditionId;
            ReserveTaskType taskType;
            if (args.Length != 2 || !int.TryParse(args[0], out conditionId) || !Enum.TryParse(args[1], out taskType))
            {
                Console.Error.WriteLine("usage: STVXAutoRecord <conditionId> <taskType>");
                return -1;
            }

            LayerManager layerManager = LayerManager.GetInstance();
            ManualResetEvent initialized = new ManualResetEvent(false);
            layerManager.NotifyAppEvent += (sender, e) =>
            {
                if (e.AppEvent == AppEvent.InitializeComplete)
                {
                    initialized.Set();
                }
            };
            int result = layerManager.Initialize(true, new InitParameter(), true);
            try
            {
                if (!PixResult.IsSuccess(result) || !initialized.WaitOne(INITIALIZE_TIMEOUT))
                {
                    AppTrace.Error("STVXAutoRecord: the model did not start, result = " + result, ViewModelConst.cgAutoRecord);
                    return -2;
                }

                // The task reads the condition from the settings store and books through the
                // reservation list's own checks; both view models work without a window here.
                ProgramListViewModel programListViewModel = new ProgramListViewModel(null);
                ManualResetEvent completed = new ManualResetEvent(false);
                TaskCompleteErrorCode completeErrorCode = TaskCompleteErrorCode.TaskCompleted;
                AutoRecordReserveTask task = new AutoRecordReserveTask(programListViewModel.AutoRecordReserveViewModel,
                    new AutoRecordReserveTaskCore(taskType, conditionId, TaskExecutionMode.Internal),
                    (t, errorCode) =>
                    {
                        completeErrorCode = errorCode;
                        completed.Set();
                    });
                task.ReservationListViewModel = new ReservationListViewModel(null);
                result = task.StartTask();
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("STVXAutoRecord: StartTask returned " + result, ViewModelConst.cgAutoRecord);
                    return -2;
                }
                completed.WaitOne();
                return (int)completeErrorCode;
            }
            finally
            {
                layerManager.Dispose();
            }
        }
    }
}
