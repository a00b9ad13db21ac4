using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 遠隔予約 (予約サーバーとの同期) のViewModel
    /// </summary>
    public class RemoteReserveViewModel : WorkspaceViewModel
    {
        private const string CATEGORY = "[VM:RemoteReserve]";

        private readonly ProgramListViewModel m_programListViewModel;

        public RemoteReserveViewModel(ProgramListViewModel programListViewModel)
        {
            m_programListViewModel = programListViewModel;
        }

        public ProgramListViewModel ProgramListViewModel
        {
            get { return m_programListViewModel; }
        }

        /// <summary>
        /// 予約サーバーに、設定の録画画質と画質ごとの録画可能時間を知らせる
        /// </summary>
        public int UpdateICommandStorageSpaces()
        {
            return UpdateICommandStorageSpaces(LayerManager.GetInstance().IAppSetting.RecordMode);
        }

        /// <summary>
        /// 予約サーバーに、既定の録画画質 recordMode と画質ごとの録画可能時間を知らせる
        /// </summary>
        public int UpdateICommandStorageSpaces(RecordMode recordMode)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                int result = LayerManager.GetInstance().IAppSetting.SetICommandRecordingQualityParameter(recordMode);
                AppTrace.Debug("UpdateICommandStorageSpaces: recordMode = " + recordMode + ", result = " + result, CATEGORY);
                return result;
            }
        }

        /// <summary>
        /// 予約サーバーとの設定の同期を始める (結果は同期のイベントで届く)
        /// </summary>
        public int StartSettingSync()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return AppConst.kProcFailed;
                }
                int result = LayerManager.GetInstance().IRemoteReserve.StartSettingSync();
                AppTrace.Debug("StartSettingSync: result = " + result, CATEGORY);
                return result;
            }
        }
    }
}
