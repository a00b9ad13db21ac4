/*
 * Singleton view model for the receiver message page that holds a message list fetched from the
 * IArib layer. The list is reloaded when the page is activated, when ReadSettings runs, after a
 * message is marked read, and on a NewMail event. It listens for NewMail only between
 * ActiveWorkspace and InactiveWorkspace. Each reload replaces the list and raises a
 * ReceiverMessageList change.
 */
using System.Collections.Generic;

using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 本体メッセージ (受信機へのお知らせメール) の一覧ページ
    /// </summary>
    public class TeleMsgPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "メッセージ";
        private const string _preface = "受信機に届いたメッセージです。";

        private static TeleMsgPreferViewModel _teleMsgPreferViewModel;

        private List<ReceiverMessage> m_receiverMessageList = new List<ReceiverMessage>();

        private TeleMsgPreferViewModel()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static TeleMsgPreferViewModel GetInstance()
        {
            if (_teleMsgPreferViewModel == null)
            {
                _teleMsgPreferViewModel = new TeleMsgPreferViewModel();
            }
            return _teleMsgPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get { return _preface; }
        }

        /// <summary>
        /// 届いているメッセージ
        /// </summary>
        public List<ReceiverMessage> ReceiverMessageList
        {
            get { return m_receiverMessageList; }
        }

        /// <summary>
        /// 選ばれたメッセージを既読にする (値はメッセージ ID)
        /// </summary>
        public uint ReadMessage
        {
            set
            {
                int result = LayerManager.GetInstance().IArib.ReadMessage(value);
                // On failure the list is left as it was and no change is raised; on success the
                // reload shows the new read state.
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("ReadMessage(" + value + "): " + result, CATEGORY);
                    return;
                }
                UpdateReceiverMessageList();
            }
        }

        public override void ActiveWorkspace(PreferWorkspaceViewModel oldSubWorkspace)
        {
            base.ActiveWorkspace(oldSubWorkspace);
            // The handler stays attached only until InactiveWorkspace removes it, so each
            // activation needs one matching deactivation or NewMail would trigger the reload
            // twice.
            LayerManager.GetInstance().NotifyAppEvent += TeleMsgPreferViewModel_NotifyAppEvent;
            UpdateReceiverMessageList();
        }

        public override void InactiveWorkspace(PreferWorkspaceViewModel newSubWorkspace)
        {
            LayerManager.GetInstance().NotifyAppEvent -= TeleMsgPreferViewModel_NotifyAppEvent;
            base.InactiveWorkspace(newSubWorkspace);
        }

        protected override int ReadSettings()
        {
            return UpdateReceiverMessageList();
        }

        /// <summary>
        /// 表示中に新しいメッセージが届いたら一覧を読み直す
        /// </summary>
        private void TeleMsgPreferViewModel_NotifyAppEvent(object sender, AppEventArgs e)
        {
            if (e.AppEvent == AppEvent.NewMail)
            {
                UpdateReceiverMessageList();
            }
        }

        /// <summary>
        /// メッセージの一覧をモデルから読み直す
        /// </summary>
        private int UpdateReceiverMessageList()
        {
            List<ReceiverMessage> list;
            // The result code is returned unchanged, so ReadSettings reports the same success or
            // failure to its caller.
            int result = LayerManager.GetInstance().IArib.GetMessageList(out list);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Error("GetMessageList: " + result, CATEGORY);
            }
            // The list is replaced even after a failed call, and a null out value becomes an empty
            // list, so bindings never see null.
            m_receiverMessageList = list ?? new List<ReceiverMessage>();
            OnPropertyChanged("ReceiverMessageList");
            return result;
        }
    }
}
