using System;
using System.Threading.Tasks;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// メインウィンドウのViewModelクラス
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region delegate
#pragma warning disable CS1591 // ドキュメント化されていない型またはメンバーの XML コメントがありません

        private delegate int SDKActivateDelegate(Ixtevik.DigitalTV.InitParameter initParameter, bool isShowMessageSdkInitializing, bool isReactivateAtTunerlessMode);
        private delegate void SDKDisposeDelegate();
        private delegate int SDKInActivateDelegate(bool isForceInactivate);

#pragma warning restore CS1591 // ドキュメント化されていない型またはメンバーの XML コメントがありません
        #endregion

        #region enum

        /// <summary> アイコン 状態 </summary>
        public enum IconState
        {
            /// <summary> Busy </summary>
            Busy,
            /// <summary> Normal </summary>
            Normal,
            /// <summary> Idle </summary>
            Idle
        }

        /// <summary> アイコン サブ状態 </summary>
        public enum IconSubState
        {
            /// <summary> Default </summary>
            Default,
            /// <summary> Delivery </summary>
            Delivery,
            /// <summary> Disconnected </summary>
            Disconnected,
            /// <summary> Connected </summary>
            Connected
        }

        /// <summary> 起動モード </summary>
        public enum StartMode
        {
            /// <summary> Standby </summary>
            Standby = 0,
            /// <summary> Preview </summary>
            Preview,
            /// <summary> Preview 指定チャンネルからの視聴 </summary>
            Preview_SpecifiedChannel,
            /// <summary> FilePlay </summary>
            FilePlay,
            /// <summary> RecListタブからの起動 </summary>
            RecList,
            /// <summary> RsvListタブからの起動 </summary>
            RsvList,
            /// <summary> EPG番組表タブからの起動 </summary>
            EPG,
            /// <summary> IEPG番組表タブからの起動 </summary>
            IEPG,
            /// <summary> 起動時録画により起動 </summary>
            StartDMSRec,
            /// <summary> ライブ録画により起動 </summary>
            StartLiveRec,
            /// <summary> コラム設定のライブラリタブから起動 </summary>
            Prefer,
            /// <summary> ここから番組設定のライブラリタブから起動 </summary>
            SearchList,
            /// <summary> ホーム設定のタブから起動 </summary>
            Home
        }

        #endregion enum

        /// <summary>
        /// 録画中,DLNA放送中,DLNAからの視聴中チェック
        /// </summary>
        /// <returns>可能であればTRUE</returns>
        private async Task<bool> EnableContentsMoving()
        {
            bool result = true;
            // With no content moving, no dialog is shown and the result stays true.
            if (this.IsContentsMoving == true)
            {
                DialogViewModel confirmDialog = this.CreateDialog(MessageID.MSG14_11, DialogType.YesNo_Modal);
                DialogEventArgs e = null;
                if (confirmDialog != null)
                {
                    confirmDialog.SetDefaultButton(DefaultButton.Yes);
                    e = confirmDialog.ShowMessageSync();
                }
                // A null dialog or a null answer leaves result true, so the application may close
                // without asking.
                if (e != null)
                {
                    if (e.IsOKCancel == true)
                    {
                        string apError;
                        //録画停止・視聴停止のコマンド
                        result = Ixtevik.WebSocket.DTVAccess.DtvControl.IContentManageControl.AbortMoveContents(out apError);
                    }
                    else
                    {
                        // Any answer other than OK keeps the content moving and blocks closing.
                        result = false;
                    }
                }
            }
            return result;
        }
    }
}
