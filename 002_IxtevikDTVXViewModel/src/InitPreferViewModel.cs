/*
 * Runs the settings page that resets the application to its factory state. OnInitCommand first
 * asks for confirmation, then shows a progress dialog. It refuses the reset if the recording list
 * cannot be read, if any recorded program on a partition from SearchPartition is recording,
 * transcoding or writing, or if an editor is open. Otherwise it calls InitAllSetting, marks the
 * receiver for reinitialization, requests a restart, restarts the service and force-closes the
 * preference window. Each refusal closes the progress dialog before it shows the same
 * stop-other-operations message.
 */
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DigitalTV;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Ixtevik.DTV_X.ViewModel
{
    public class InitPreferViewModel : PreferWorkspaceViewModel
    {
        #region シングルトン
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private InitPreferViewModel()
        {
        }

        /// <summary>
        /// 初期化設定画面のViewModelのインスタンス
        /// </summary>
        private static InitPreferViewModel _initPreferViewModel = null;

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns></returns>
        public static InitPreferViewModel GetInstance()
        {
            // The instance is created on the first call and the same object is returned
            // afterwards.
            if (_initPreferViewModel == null)
            {
                _initPreferViewModel = new InitPreferViewModel();
            }
            return _initPreferViewModel;
        }

        #endregion

        #region 画面
        /// <summary>
        /// 総合設定画面に表示される名称
        /// </summary>
        private const string _displayName = "初期化";
        public override string DisplayName { get { return _displayName; } }

        /// <summary>
        /// 設定項目の説明文
        /// </summary>
        private const string _preface = "これまでに取得した情報や設定を破棄して、工場出荷時の状態に戻します。\nチャンネル情報や録画予約などの各種設定はすべて消去されます。\n※録画番組は初期化後も残ります。削除する場合は、録画番組一覧で行ってください。";
        public string Preface { get { return _preface; } }

        /// <summary>
        /// Workspaceのインスタンス
        /// </summary>
        public WorkspaceViewModel Workspace { get { return _initPreferViewModel; } }
        #endregion
        #region 項目
        /// <summary>
        /// 初期化確認メッセージ。
        /// </summary>
        private static string MSG13_21 = "設定を初期化します。実行すると、" + AppConfig.AppName + "を工場出荷時の状態に戻してから再起動します。よろしいですか？";

        /// <summary>
        /// 録画などの他の操作中は初期化ができないメッセージ。
        /// </summary>
        private const string MSG13_13 = "録画などの他の操作を停止してから初期化を実行してください。";
        #endregion

        #region コマンド

        private RelayCommand m_initCommand;

        #region 設定ボタン押下
        /// <summary>
        /// 初期化ボタン押下時のコマンド。
        /// </summary>
        public ICommand InitCommand
        {
            get
            {
                // The command is created on first access and the same object is returned on later
                // reads.
                if (m_initCommand == null)
                {
                    m_initCommand = new RelayCommand(new Action<object>(param => OnInitCommand()));
                }
                return m_initCommand;
            }
        }

        /// <summary>
        /// 初期化ボタン押下時の処理。
        /// </summary>
        private void OnInitCommand()
        {
            #region 初期化OK・NO
            AppTrace.Debug("初期化してもよいか問い合わせ", CATEGORY);
            // No is the default button. Any answer other than Yes returns before a dialog is shown
            // or anything is checked.
            if (MessageBox.Show(MSG13_21, string.Empty, MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                AppTrace.Debug("初期化キャンセル", CATEGORY);
                return;
            }
            #endregion
            #region メッセージ表示開始
            // The dialog stays open during the checks below, and each refusal closes it with
            // CloseMessage before showing its message box.
            ShowMessage();
            #endregion
            #region 入力チェック

            AppTrace.Debug("録画中、書き出し中、画質変換中、編集中は、初期化を行うことができないので、そのチェック", CATEGORY);

            List<RecordInfo> recordInfoList = new List<RecordInfo>();
            int ret;

            IContent iContent = LayerManager.GetInstance().IContent;

            AppTrace.Debug("録画番組一覧取得", CATEGORY);
            // If the list cannot be read, the reset is refused rather than done without checking
            // the recordings.
            ret = iContent.GetRecordInfoList(null, null, out recordInfoList);

            if (PixResult.IsSuccess(ret) == false)
            {
                CloseMessage();
                AppTrace.Error("録画番組一覧取得失敗", CATEGORY);
                ShowMessageBox(MSG13_13);
                return;
            }

            AppTrace.Debug("録画番組一覧取得成功", CATEGORY);
            foreach (RecordInfo recordInfo in recordInfoList)
            {
                RecordInfo recordingInfo;

                // If the detail lookup fails for one program, that program is skipped and the
                // reset is not refused because of it.
                ret = iContent.GetRecordDetailInfo(recordInfo.ContentId, out recordingInfo);
                if (PixResult.IsSuccess(ret) == false)
                {
                    AppTrace.Error("GetRecordDetailInfo失敗: ContentId: " + recordInfo.ContentId, CATEGORY);
                    continue;
                }

                ContentState state;
                AppTrace.Debug("録画中、書き出し中、画質変換中かチェック", CATEGORY);
                state = iContent.GetContentState(recordingInfo.ContentId);

                // A null state is treated as not busy.
                if (state == null)
                {
                    continue;
                }
                // Only recording, transcoding or writing blocks the reset; any other activity is
                // passed over.
                if (!state.IsRecording && !state.IsTranscoding && !state.IsWriting)
                {
                    continue;
                }

                AppTrace.Debug("利用中の録画番組あり", CATEGORY);
                // A busy program blocks the reset only when its partition matches one returned
                // by SearchPartition.
                foreach (PartitionInfo partitionInfo in LayerManager.GetInstance().IAppSetting.SearchPartition())
                {
                    // The first matching partition ends the method, so at most one message is
                    // shown.
                    if (partitionInfo.PartitionId == recordingInfo.Metadata.PartitionId)
                    {
                        CloseMessage();
                        AppTrace.Debug("利用中のパーティション: " + partitionInfo.Path, CATEGORY);
                        ShowMessageBox(MSG13_13);
                        return;
                    }
                }
            }

            // 視聴中の編集判定
            if (MainWindowViewModel != null && MainWindowViewModel.IsSTVXEditorExists())
            {
                // This check runs only after every recorded program has passed the partition
                // check.
                CloseMessage();
                AppTrace.Debug("編集中の設定初期化", CATEGORY);
                ShowMessageBox(MSG13_13);
                return;
            }

            #endregion
            #region AllInit呼び出し
            // A failed InitAllSetting is only logged. The restart and service steps below still
            // run.
            ret = LayerManager.GetInstance().IAppSetting.InitAllSetting();
            if (PixResult.IsSuccess(ret) == false)
            {
                AppTrace.Error("初期化エラー", CATEGORY);
            }

            // When ISmartSpeaker is present, it is notified after the settings change.
            if (LayerManager.GetInstance().ISmartSpeaker != null)
            {
                LayerManager.GetInstance().ISmartSpeaker.NotifyStatusChanged();
            }

            // 録画リストとEPG全取得のため
            LayerManager.GetInstance().isNeedInitializeReceiver = true;

            AppTrace.Debug("初期化後はLauncherに再起動してもらう", CATEGORY);
            // A failed restart request is only logged, and the service is still restarted.
            if (MainWindowViewModel.RebootSTVX(true) == false)
            {
                AppTrace.Error("Launcherに再起動してもらう処理失敗", CATEGORY);
            }

            // The service is stopped before it is started again. Each failure is logged and does
            // not halt the rest of the steps.
            if (ServiceUtility.Stop() == false)
            {
                AppTrace.Error("サービス停止失敗", CATEGORY);
            }

            ServiceUtility.StartupStatus serviceUtilityStatus = ServiceUtility.Run();
            if (serviceUtilityStatus != ServiceUtility.StartupStatus.Started)
            {
                AppTrace.Error("サービス起動失敗, " + serviceUtilityStatus.ToString(), CATEGORY);
            }
            // こちらの処理は、Launcherの再起動を待たずに終了させてしまう
            PreferViewModel.GetInstance().ForceClose();
            #endregion

        }

        #endregion
        /// <summary>
        /// メッセージ表示開始
        /// </summary>
        private void ShowMessage()
        {
            // The dialog is created with MSG14_06, and CloseMessage later looks it up by the same
            // ID. If CreateDialog returns null, nothing is shown.
            var dialog = this.MainWindowViewModel.CreateDialog(MessageID.MSG14_06, DialogType.None_TextCenter_Invoke);

            if (dialog != null)
            {
                dialog.IsChild = false;
                dialog.ShowMessageAsync();
            }
        }

        /// <summary>
        /// メッセージ表示終了
        /// </summary>
        private void CloseMessage()
        {
            // If no dialog with this ID exists, nothing happens.
            var dialog = this.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG14_06);

            if (dialog != null)
            {
                dialog.CloseDialog();
            }
        }

        private void ShowMessageBox(string message)
        {
            // The box is shown up to three times. The method returns on the first OK; any other
            // result is logged and followed by a 100 ms sleep on the calling thread. After three
            // non-OK results it returns anyway.
            for (int i = 0; i < 3; i++)
            {
                if (MessageBoxResult.OK == MessageBox.Show(message, string.Empty, MessageBoxButton.OK))
                {
                    return;
                }
                AppTrace.Error("MessageBox が予期せず閉じられた", CATEGORY);
                Thread.Sleep(100);
            }
        }
        #endregion
    }
}
