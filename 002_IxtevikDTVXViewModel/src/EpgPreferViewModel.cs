/*
 * Builds the checklist of channels shown in the program guide and turns the user's ticks back into
 * the favorite channel setting. ReadSettings rebuilds the internal FavoriteInfo list from the
 * service list, leaving out radio service types and pre-ticking channels already stored as
 * favorites. Each FavoriteInfo raises SelectedChanged, and the handler marks the settings as
 * changed. FavoriteInfoList exposes either every entry or only the ticked ones, depending on
 * IsShowSelectedItem. WriteSettings copies the ticked channels into AppSetting, and WriteDB,
 * ApplyDB and RestoreDB call the base save or restore, resetting the filter first where needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// お好み番組表サブワークスペースのViewModelクラス
    /// </summary>
    public class EpgPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "お好み番組表";
        private const string _preface = "番組表に表示するチャンネルを設定します。\nチェックを入れたチャンネルが番組表に表示されます。同じ放送局で3つのチャンネルがある場合でも、番組編成によってはチャンネルごとに異なる番組が放送されることがあります。";

        private static EpgPreferViewModel _epgPreferViewModel;
        private bool _isShowSelectedItem;   // 選択項目のみ表示か
        /// <summary>
        /// Holds every channel eligible for the guide. It is only cleared and refilled, never
        /// reassigned, so the instance handed out by FavoriteInfoList stays the same one.
        /// </summary>
        private List<FavoriteInfo> _favoriteInfos = new List<FavoriteInfo>();

        private EpgPreferViewModel()
            : base()
        {
        }

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns></returns>
        public static EpgPreferViewModel GetInstance()
        {
            if (_epgPreferViewModel == null)
            {
                _epgPreferViewModel = new EpgPreferViewModel();
            }
            return _epgPreferViewModel;
        }

        /// <summary>
        /// サブワークスペース名
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// 概要
        /// </summary>
        public string Preface
        {
            get
            {
                return _preface;
            }
        }

        /// <summary>
        /// ワークスペース
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                return _epgPreferViewModel;
            }
        }

        /// <summary>
        /// サービス情報リスト
        /// </summary>
        public List<FavoriteInfo> FavoriteInfoList
        {
            get
            {
                // With the filter on, a new list of only the ticked entries is built. With it off,
                // the internal list itself is returned rather than a copy.
                List<FavoriteInfo> favoriteInfoList = new List<FavoriteInfo>();
                if (_isShowSelectedItem == true)
                {
                    foreach (FavoriteInfo info in _favoriteInfos)
                    {
                        if (info.IsSelected == true)
                        {
                            favoriteInfoList.Add(info);
                        }
                    }
                }
                else
                {
                    favoriteInfoList = _favoriteInfos;
                }
                return favoriteInfoList;
            }
            set
            {
                List<FavoriteInfo> favoriteInfoList = value;

                // Entries are matched by ChannelServiceId, and the first match wins; entries in
                // value with no match are ignored. IsSettingChanged is set for each match, and
                // assigning IsSelected goes through its setter, so it also raises SelectedChanged.
                foreach (FavoriteInfo info in _favoriteInfos)
                {
                    foreach (FavoriteInfo favoriteInfo in favoriteInfoList)
                    {
                        if (info.ChannelInfo.ChannelServiceId == favoriteInfo.ChannelInfo.ChannelServiceId)
                        {
                            info.IsSelected = favoriteInfo.IsSelected;
                            IsSettingChanged = true;
                            break;
                        }
                    }
                }
                OnPropertyChanged("FavoriteInfoList");
            }
        }

        /// <summary>
        /// 選択項目のみ表示するか
        /// </summary>
        public bool IsShowSelectedItem
        {
            get
            {
                return _isShowSelectedItem;
            }
            set
            {
                _isShowSelectedItem = value;
                // Only the list notification is raised here, because the filter changes what
                // FavoriteInfoList returns.
                OnPropertyChanged("FavoriteInfoList");
            }
        }

        #region public methods

        /// <summary>
        /// DBに保存 (OKボタン押下時)
        /// </summary>
        /// <returns>0:成功、1:失敗</returns>
        public override int WriteDB()
        {
            IsShowSelectedItem = false;     // 全て表示チェック項目を解除
            // The setter notifies only FavoriteInfoList, so the checkbox bound to
            // IsShowSelectedItem is refreshed here explicitly.
            OnPropertyChanged("IsShowSelectedItem");
            // Unlike ApplyDB, the OK path clears the filter before saving, so the full list is
            // shown again.
            return base.WriteDB();
        }

        /// <summary>
        /// DBの値を取得して表示に反映
        /// </summary>
        public override void RestoreDB()
        {
            // The filter is cleared before reloading, so the rebuilt list is shown in full.
            IsShowSelectedItem = false;     // 全て表示チェック項目を解除
            base.RestoreDB();
        }

        /// <summary>
        /// DBに保存 (適用ボタン押下時)
        /// </summary>
        /// <returns>0:成功、1:失敗</returns>
        public int ApplyDB()
        {
            // This saves without touching the filter, so the user's current view stays as it is.
            return base.WriteDB();
        }

        #endregion public methods

        #region protected methods

        /// <summary>
        /// 設定値群からメンバを通して設定の更新処理
        /// </summary>
        protected override int WriteSettings()
        {
            // Example: with three entries ticked out of ten, the favorites become those three
            // ChannelInfo objects, in the order of _favoriteInfos.
            List<ChannelInfo> favoriteChannelList = new List<ChannelInfo>();

            foreach (FavoriteInfo info in _favoriteInfos)
            {
                if (info.IsSelected == true)
                {
                    favoriteChannelList.Add(info.ChannelInfo);     // チェックした局をお気に入り登録
                }
            }
            this.AppSetting.FavoriteChannelList = favoriteChannelList;  // メンバに書き込んだだけで設定の保存は行われない。
            return 0;
        }

        #endregion protected methods

        #region private methods

        /// <summary>
        /// SDKから設定値を保持するメンバ(RefreshableViewModel._appSetting)までの読み込み
        /// </summary>
        protected override int ReadSettings()
        {
            // Reading only rebuilds the checklist, and it reports success even when the service
            // list cannot be fetched.
            CreateFavoriteInfoList();
            return 0;
        }

        /// <summary>
        /// お気に入り情報リストの作成
        /// </summary>
        private void CreateFavoriteInfoList()
        {
            // 番組表に表示しない放送タイプのリストを作る
            List<ServiceType> unEpgServiceList = new List<ServiceType>
            {
                ServiceType.Radio,   // ラジオチャンネル
                ServiceType.TempRadio,    // ラジオチャンネル
                ServiceType.PromotionRadio,    // ラジオチャンネル
            };

            // サービス一覧を得る
            List<ChannelInfo> favoriteInfoList = new List<ChannelInfo>();
            List<ChannelInfo> serviceList = null;
            // A non-zero result leaves the candidate list empty, so the checklist ends up empty as
            // well.
            int intResult = LayerManager.GetInstance().IProgram.GetServiceList(out serviceList);

            // 表示可能なサービスをお気に入り情報リストに登録する
            if (intResult == 0)
            {
                foreach (ChannelInfo channelInfo in serviceList)
                {
                    // Only the three radio types are excluded; every other service type is listed.
                    if (unEpgServiceList.Contains(channelInfo.ServiceType) == false)
                    {
                        favoriteInfoList.Add(channelInfo);
                    }
                }
            }

            // お気に入りチャンネルリストはSDK内にあるので取りに行く
            List<ChannelInfo> favoriteChannelList = LayerManager.GetInstance().IAppSetting.FavoriteChannelList;
            // A missing favorites list is treated as having no favorites, so every entry starts
            // unticked.
            if (favoriteChannelList == null)
            {
                favoriteChannelList = new List<ChannelInfo>();
            }

            // The list is cleared rather than replaced, so callers holding the list from
            // FavoriteInfoList see the new entries.
            _favoriteInfos.Clear();
            foreach (ChannelInfo info in favoriteInfoList)
            {
                // List.Contains decides the tick, so a channel counts as a favorite only when
                // ChannelInfo equality matches an element of the stored list.
                bool isSelected = favoriteChannelList.Contains(info);
                FavoriteInfo favoriteInfo = new FavoriteInfo(isSelected, info);
                _favoriteInfos.Add(favoriteInfo);

                // The handler is attached after construction, so the initial tick passed to the
                // constructor does not mark the settings as changed.
                favoriteInfo.SelectedChanged += new EventHandler(favoriteInfo_SelectedChanged);
            }
        }

        /// <summary>
        /// お気に入り情報の選択状態が変わったとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void favoriteInfo_SelectedChanged(object sender, EventArgs e)
        {
            // Any change to a tick marks the page as changed. With the filter on, the list is
            // renotified, so an entry that was just unticked drops out of the view.
            IsSettingChanged = true;
            if (_isShowSelectedItem == true)
            {
                OnPropertyChanged("FavoriteInfoList");
            }
        }
        #endregion private methods
    }

    /// <summary>
    /// お好み番組表用のチャンネル情報
    /// </summary>
    public class FavoriteInfo
    {
        /// <summary>
        /// お気に入り状態変更 
        /// </summary>
        public event EventHandler SelectedChanged;

        private bool _isSelected;
        /// <summary>
        /// When this is false, writes to IsSelected are ignored and no SelectedChanged is raised.
        /// </summary>
        private bool _canSelectChange = true;
        private ChannelInfo _channelInfo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isSelected">選択状態</param>
        /// <param name="channelInfo">チャンネル情報</param>
        public FavoriteInfo(bool isSelected, ChannelInfo channelInfo)
        {
            this._isSelected = isSelected;
            this._channelInfo = channelInfo;
        }
        /// <summary>
        /// 選択状態
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {   
                // The event fires on every accepted write, even when the new value equals the old
                // one.
                if (CanSelectChange == true)
                {
                    this._isSelected = value;
                    this.SelectedChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// チャンネル情報
        /// </summary>
        public ChannelInfo ChannelInfo
        {
            get
            {
                return this._channelInfo;
            }
            set
            {
                this._channelInfo = value;
            }
        }
        /// <summary>
        /// 放送種別
        /// </summary>
        public BroadcastTypes BroadcastTypes
        {
            get
            {
                // The value is read through the wrapped channel, so it follows any later
                // assignment to ChannelInfo.
                return this._channelInfo.BroadcastTypes;
            }
        }

        /// <summary>
        /// デジタル番号
        /// </summary>
        public uint DigitalNumber
        {
            get
            {
                return this._channelInfo.DigitalNumber;
            }
        }

        /// <summary>
        /// 枝番
        /// </summary>
        public uint BranchNumber
        {
            get
            {
                // UInt32.MaxValue is returned when HaveBranchNumber reports no branch number for
                // this broadcast type and digital number.
                if (LayerManager.GetInstance().IProgram.HaveBranchNumber(this._channelInfo.BroadcastTypes, this._channelInfo.DigitalNumber) == true)
                {
                    return this._channelInfo.BranchNumber;
                }
                return UInt32.MaxValue;
            }
        }


        /// <summary>
        /// サービス名
        /// </summary>
        public string ServiceName
        {
            get
            {
                return this._channelInfo.ServiceName;
            }
        }

        public bool CanSelectChange
        {
            get 
            {
                return this._canSelectChange;
            }
            set 
            {
                this._canSelectChange = value; 
            }
        }
    }
}
