/*
 * Shows up to two B-CAS card contracts in the preferences workspace and saves the paid-broadcast
 * contract status chosen for each. ReadSettings queues GetCasContractState on the WPF dispatcher.
 * That method reads the contract list from IAppSetting, builds a CasContract per entry, and fills
 * FirstCasContract and SecondCasContract, with an empty placeholder where a card is missing. While
 * the page is active it listens to LayerManager app events and re-reads when a card changes state.
 * WriteSettings sends the status of each non-null contract back by contract id.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel.Properties;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// B-CASカード情報ビューモデルクラス
    /// </summary>
    public class CasContractInfoPreferViewModel : PreferWorkspaceViewModel
    {
        /// <summary>
        /// B-CASカード情報ビューモデル
        /// </summary>
        private static CasContractInfoPreferViewModel _casContractInfoPreferViewModel;

        /// <summary>表示名</summary>
        private const string _displayName = "B-CASカード";

        /// <summary>冒頭文</summary>
        private const string _preface = "現在使用しているB-CASカードの情報です。\n" +
                                        "有料放送を視聴できるB-CASカードをお使いの場合は、「カードID」を選んで「有料放送の契約」を[あり]にしてください。\n" +
                                        "録画予約の登録時に、有料放送を録画できるキャプチャーボードが優先的に割り当てられます。ただし、有料放送の録画が重複した場合、録画が正しくできないことがあります。";

        #region private変数

        /// <summary>
        /// Replaced as a whole by GetCasContractState rather than updated in place, so its setter
        /// raises a notification on every assignment.
        /// </summary>
        private CasContract m_firstCasContract;

        private CasContract m_secondCasContract;

        #endregion private変数

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private CasContractInfoPreferViewModel()
        {
        }

        /// <summary>
        /// インスタンス取得メソッド
        /// </summary>
        /// <returns>インスタンス</returns>
        public static CasContractInfoPreferViewModel GetInstance()
        {
            if (_casContractInfoPreferViewModel == null)
            {
                _casContractInfoPreferViewModel = new CasContractInfoPreferViewModel();
            }

            return _casContractInfoPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get { return _preface; }
        }

        public WorkspaceViewModel Workspace
        {
            get { return CasContractInfoPreferViewModel._casContractInfoPreferViewModel; }
        }

        public CasContract FirstCasContract
        {
            get { return this.m_firstCasContract; }
            set
            {
                this.m_firstCasContract = value;
                this.OnPropertyChanged("FirstCasContract");
            }
        }

        public CasContract SecondCasContract
        {
            get { return this.m_secondCasContract; }
            set
            {
                this.m_secondCasContract = value;
                this.OnPropertyChanged("SecondCasContract");
            }
        }

        public CasContract EmptyCasContract
        {
            // Returns a new placeholder on every read: no device ids, no CasInfo, contract id 0,
            // NonContract and NotInsert. Its CasId and CardDiscrimination are therefore empty.
            get { return new CasContract(null, null, 0, ContractStatus.NonContract, null, CasState.NotInsert); }
        }

        /// <summary>
        /// アクティブになった時の処理を行う
        /// このメソッドは表示前に呼ばれる
        /// </summary>
        /// <param name="oldSubWorkspace">以前のワークスペース</param>
        public override void ActiveWorkspace(PreferWorkspaceViewModel oldSubWorkspace)
        {
            AppTrace.Debug("B-CASカード情報アクティブ処理開始", "[ViewModel] [Setting]");
            base.ActiveWorkspace(oldSubWorkspace);

            // Subscribed on activation and removed in InactiveWorkspace, so card events reload
            // this page only between those two calls.
            LayerManager.GetInstance().NotifyAppEvent += this.CasContractInfoPreferViewModel_NotifyAppEvent;

            AppTrace.Debug("B-CASカード情報アクティブ処理完了", "[ViewModel] [Setting]");
        }

        /// <summary>
        /// 非アクティブになった時の処理を行う
        /// このメソッドは表示後に呼ばれる
        /// </summary>
        /// <param name="newSubWorkspace">次のワークスペース</param>
        public override void InactiveWorkspace(PreferWorkspaceViewModel newSubWorkspace)
        {
            AppTrace.Debug("B-CASカード情報非アクティブ処理開始", "[ViewModel] [Setting]");

            LayerManager.GetInstance().NotifyAppEvent -= this.CasContractInfoPreferViewModel_NotifyAppEvent;

            base.InactiveWorkspace(newSubWorkspace);
            AppTrace.Debug("B-CASカード情報非アクティブ処理完了", "[ViewModel] [Setting]");
        }

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int ReadSettings()
        {
            // The re-read is posted to the UI dispatcher because ReadSettings is also called from
            // the event handler, and the properties it sets are bound to the view. SUCCESS is
            // returned before the list has actually been read.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // B-CASカード情報リストからオブジェクトを生成する
                this.GetCasContractState();
            }), null);

            return (int)Result.SUCCESS;
        }

        /// <summary>
        /// 設定を書き込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int WriteSettings()
        {
            if (this.FirstCasContract != null)
            {
                // Only the contract status is written, keyed by contract id; device ids and card
                // state are not stored from here.
                LayerManager.GetInstance().IAppSetting.SetCasContractStatus(this.FirstCasContract.CasContractId, this.FirstCasContract.ContractStatus);
            }

            if (this.SecondCasContract != null)
            {
                LayerManager.GetInstance().IAppSetting.SetCasContractStatus(this.SecondCasContract.CasContractId, this.SecondCasContract.ContractStatus);
            }

            return (int)Result.SUCCESS;
        }

        /// <summary>
        /// B-CASカード情報リストを全て取得して、CasContractオブジェクトに詰めて、FirstCasContract/SecondCasContractに格納する
        /// </summary>
        private void GetCasContractState()
        {
            Dictionary<UInt32, CasContractInfo> casContractInfoList = LayerManager.GetInstance().IAppSetting.GetCasContractInfoList();

            if (casContractInfoList == null || casContractInfoList != null && casContractInfoList.Count == 0)
            {
                AppTrace.Info("List of contract info is empty", "[ViewModel] [Setting]");
                this.FirstCasContract = this.EmptyCasContract;
                this.SecondCasContract = this.EmptyCasContract;
                return;
            }

            // The simple preferences screen builds contracts from the list data alone. The full
            // screen also queries each card through GetCasInfo.
            List<CasContract> casContractInfoViewList = this.IsSimplePrefer
                ? casContractInfoList.Select(arg => this.CreateSimpleCasContract(arg.Value)).ToList()
                : casContractInfoList.Select(arg => this.CreateCasContract(arg.Value)).ToList();
    
            var casContractCount = casContractInfoViewList.Count;

            // B-CASカードが1枚の場合
            if (casContractCount == 1)
            {
                AppTrace.Info("Second contract info is empty", "[ViewModel] [Setting]");
                // With one entry, the second slot gets the empty placeholder. With two or more,
                // the first two entries the dictionary enumerates fill the slots and any further
                // ones are not shown.
                this.FirstCasContract = casContractInfoViewList[0];
                this.SecondCasContract = this.EmptyCasContract;
                return;
            }

            AppTrace.Info("Number of contract info is " + casContractCount, "[ViewModel] [Setting]");

            // B-CASカードが2枚の場合
            this.FirstCasContract = casContractInfoViewList[0];
            this.SecondCasContract = casContractInfoViewList[1];
        }

        /// <summary>
        /// CAS情報イベント処理
        /// 契約毎にB-CASカードのカード状態が変わる時の処理をするイベント
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">AppEventArgs</param>
        private void CasContractInfoPreferViewModel_NotifyAppEvent(object sender, AppEventArgs e)
        {
            var appEvent = e.AppEvent;
            if (appEvent == Types.AppEvent.CasStateChanged || appEvent == Types.AppEvent.CasError || appEvent == Types.AppEvent.CasContractUnknown)
            {
                // カードの状態が変わったので表示中の契約情報を読み直す (通知はモデルのスレッドから来る)
                this.ReadSettings();
            }
        }

        /// <summary>
        /// 契約ごとのCAS情報からCasContratクラスを生成する
        /// </summary>
        /// <param name="info">CAS情報</param>
        /// <returns>CasContratクラス</returns>
        private CasContract CreateCasContract(CasContractInfo info)
        {
            CasInfo casInfo = null;
            // Stays NotInsert when the contract has no devices. Otherwise GetCasInfo overwrites
            // both casInfo and this state using the first device id.
            CasState deviceState = CasState.NotInsert;

            if (info.DeviceIds == null || info.DeviceIds.Count == 0)
            {
                deviceState = CasState.NotInsert;
            }
            else
            {
                // チューナにつながっているB-CASカード情報を取得する（CASステータスによってはnullが返る）
                LayerManager.GetInstance().IAppSetting.GetCasInfo(info.DeviceIds.First(), out casInfo, out deviceState);
            }

            ContractStatus contractStatus = info.Status;

            // B-CASカードがなしの状態
            if (contractStatus == ContractStatus.Unknown)
            {
                AppTrace.Info("Default contract is \"なし\"", "[ViewModel] [Setting]");
                // An Unknown status is replaced by NonContract and written back at once, so the
                // stored setting no longer reports Unknown on the next read.
                contractStatus = ContractStatus.NonContract;
                LayerManager.GetInstance().IAppSetting.SetCasContractStatus(info.CasContractInfoId, contractStatus);
            }

            return new CasContract(info.DeviceIds, info.CasId, info.CasContractInfoId, contractStatus, casInfo, deviceState);
        }

        /// <summary>
        /// 設定画面用クラスを生成する
        /// </summary>
        /// <param name="info">CAS契約情報</param>
        /// <returns>設定画面用クラス</returns>
        private CasContract CreateSimpleCasContract(CasContractInfo info)
        {
            var contractStatus = info.Status;
            // The card is not queried: an inserted card is treated as Valid, anything else as
            // NotInsert. CasInfo stays null, so CardDiscrimination is empty on this path.
            var deviceState = info.IsInserted ? CasState.Valid : CasState.NotInsert;

            if (contractStatus == ContractStatus.Unknown)
            {
                contractStatus = ContractStatus.NonContract;
                LayerManager.GetInstance().IAppSetting.SetCasContractStatus(info.CasContractInfoId, contractStatus);
            }

            return new CasContract(info.DeviceIds, info.CasId, info.CasContractInfoId, contractStatus, null, deviceState);
        }
    }
}
