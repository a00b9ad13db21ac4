/*
 * Shows the inserted CAS card's details as a settings page, with the title and preface worded for
 * A-CAS or B-CAS depending on LayerManager.IsSupportADTV(). The card fields and state text are
 * formatted on each read from two cached fields, m_casInfo and m_casState. Only
 * UpdateCasInfoAndCasState fills those fields, and it is reached from ReadSettings, the update
 * command and the CasStateChanged application event. The event handler is attached in
 * ActiveWorkspace and detached in InactiveWorkspace. The public setters store nothing, so bound
 * values change only when that method refreshes the fields and raises change notifications.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

// AppModel
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;

using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

using Ixtevik.DTV_X.Config;
using Ixtevik.Tracer;
namespace Ixtevik.DTV_X.ViewModel
{
    public class CasPreferViewModel : PreferWorkspaceViewModel
    {
        #region シングルトン
        /// <summary>
        /// The single instance, created on the first GetInstance call and also returned by
        /// Workspace.
        /// </summary>
        static CasPreferViewModel _casPreferViewModel;


        /// <summary>
        /// Private so that instances come only from GetInstance.
        /// </summary>
        private CasPreferViewModel()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static CasPreferViewModel GetInstance()
        {
            if (_casPreferViewModel == null)
            {
                _casPreferViewModel = new CasPreferViewModel();
            }
            return _casPreferViewModel;
        }
        #endregion
        #region プロパティ

        private const string _displayName_ACAS = "A-CAS番号";
        private const string _displayName_BCAS = "B-CAS番号";
        /// <summary>
        /// 対応するCASによってタイトルの表示を切り替える
        /// </summary>
        public override string DisplayName
        {
            // Evaluated on every read, so the title follows whatever LayerManager reports at that
            // moment.
            get
            {
                var layerManager = LayerManager.GetInstance();
                if(layerManager.IsSupportADTV())
                {
                    return _displayName_ACAS;
                }
                else
                {
                    return _displayName_BCAS;
                }
            }
        }

        private const string _preface_ACAS = "A-CASの情報です。\n";
        private const string _preface_BCAS = "現在使用しているB-CASカードの情報です。\n「状態」が正常でない場合は、B-CASカードを確認してください。";
        public string Preface
        {
            get
            {
                var layerManager = LayerManager.GetInstance();
                if (layerManager.IsSupportADTV())
                {
                    return _preface_ACAS;
                }
                else
                {
                    return _preface_BCAS;
                }
            }
        }

        /// <summary>
        /// Returns the static singleton rather than this; it is the same object whenever the
        /// instance came from GetInstance.
        /// </summary>
        public WorkspaceViewModel Workspace { get { return _casPreferViewModel; } }

        /// <summary>
        /// CASカード情報を取得する
        /// </summary>
        public Ixtevik.DigitalTV.CasInfo CasInfo
        {
            get
            {
                return m_casInfo;
            }
            set
            {
            }
        }

        /// <summary>
        /// Last card information accepted by UpdateCasInfoAndCasState; null until the first
        /// refresh.
        /// </summary>
        CasInfo m_casInfo;

        /// <summary>
        /// カードの状態を取得する
        /// </summary>
        public Ixtevik.DigitalTV.Type.CasState CasState
        {
            get { return m_casState; }
            set
            {
            }
        }

        /// <summary>
        /// State returned together with m_casInfo by the same GetCasInfo call.
        /// </summary>
        Ixtevik.DigitalTV.Type.CasState m_casState;
        /// <summary>
        /// CARD_DISCRIMINATIONを取得する
        /// </summary>
        public string CardDiscrimination
        {
            get
            {
                // Any missing part, including GroupIds even though it is not used below, gives an
                // empty string so the view shows a blank field.
                if (m_casInfo == null || m_casInfo.CasId == null || m_casInfo.GroupIds == null)
                {
                    return string.Empty;
                }

                // The maker type becomes a character and the version is zero-padded to three
                // digits; for example, a MakerType of 65 and a Version of 7 give "A007".
                char ch = Convert.ToChar(m_casInfo.CasId.MakerType);
                return ch + m_casInfo.CasId.Version.ToString("000");
            }
            set
            {
            }
        }

        /// <summary>
        /// CARD_IDを取得する
        /// </summary>
        public string CardId
        {
            get
            {
                if (m_casInfo == null || m_casInfo.CasId == null || m_casInfo.GroupIds == null)
                {
                    return string.Empty;
                }

                // A Head above 1 with at least one group id marks a group card, whose own card id
                // is hidden. This is the exact condition under which IsEnabledGroupId returns
                // true.
                if (1 < m_casInfo.CasId.Head && 0 < m_casInfo.GroupIds.Count)
                {
                    AppTrace.Debug("グループカードID", CATEGORY);
                    return string.Empty;
                }

                // The custom format pads the body to 15 digits with literal spaces, and the check
                // code is padded to 5 digits. Body 123 with CheckCode 42 gives "0000 0000 0000
                // 123" + "0 0042", which joins to 20 digits shown in five groups of four.
                string value1 = m_casInfo.CasId.Body.ToString("0000 0000 0000 000");
                string value2 = m_casInfo.CasId.CheckCode.ToString("0 0000");

                return value1 + value2;
            }
            set
            {
            }
        }

        /// <summary>
        /// カード状態文字列を取得する
        /// </summary>
        public string CasStateString
        {
            get
            {
                // Checked before the CAS type and state, so a tuner-less refresh (result 81)
                // always shows this message whatever state was returned.
                if (m_isTunerlessMode)
                {
                    return "ワイヤレスTVユニットに接続されていないため\n確認できません。";
                }

                // On B-CAS, each of the four known states has its own message; any other value is
                // logged as an error and shown as blank.
                if (!(LayerManager.GetInstance().IsSupportADTV()))
                {
                    // BCAS表示
                    switch (m_casState)
                    {
                        case CasState.Invalid:   //フォーマットエラー
                            return "使用できないカードです。";
                        case CasState.Error:    //カードが認識不可エラー
                            return "無効なカードです。";
                        case CasState.NotInsert:              //カード無し
                            return "カードが挿入されていません。";
                        case CasState.Valid:             //正常
                            return "正常です。";
                        default:
                            AppTrace.Error("ありえない状態", CATEGORY);
                            return string.Empty;
                    }
                }
                else
                {
                    // ACAS表示
                    switch (m_casState)
                    {
                        case CasState.Valid:             //正常
                            return "正常です。";
                        case CasState.NotInsert:              //カード無し
                        default:
                            return "ID を取得できません。";
                    }
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// 個別カードIDが有効かどうか
        /// </summary>
        public bool IsEnabledGroupId
        {
            get
            {
                if (m_casInfo == null || m_casInfo.CasId == null || m_casInfo.GroupIds == null)
                {
                    return false;
                }

                // An individual card is one with Head of 1 or less, or with no group ids; this is
                // the inverse of the CardId test.
                if (m_casInfo.CasId.Head <= 1 || m_casInfo.GroupIds.Count <= 0)
                {
                    AppTrace.Debug("個別カードID", CATEGORY);
                    return false;
                }

                return true;
            }
        }

        public string GroupId
        {
            get
            {
                if (m_casInfo == null || m_casInfo.CasId == null || m_casInfo.GroupIds == null)
                {
                    return string.Empty;
                }

                if (m_casInfo.CasId.Head <= 1 || m_casInfo.GroupIds.Count <= 0)
                {
                    AppTrace.Debug("個別カードID", CATEGORY);
                    return string.Empty;
                }

                string value1;
                string value2;
                string strGroupIDs = "";

                // Each group id is formatted exactly like CardId and followed by CRLF, so the
                // result ends with a trailing line break.
                foreach (var strGroupID in m_casInfo.GroupIds)
                {
                    value1 = strGroupID.Body.ToString("0000 0000 0000 000");
                    value2 = strGroupID.CheckCode.ToString("0 0000");
                    strGroupIDs = strGroupIDs + value1 + value2 + "\r\n";
                }

                return strGroupIDs;
            }
            set
            {
            }
        }
        #endregion

        #region コマンド
        #region イベント
        #region private フィールド
        RelayCommand m_updateCasInfoCommand;
        #endregion

        public ICommand UpdateCasInfoCommand
        {
            get
            {
                if (m_updateCasInfoCommand == null)
                {
                    // The command parameter is ignored.
                    m_updateCasInfoCommand = new RelayCommand(param => this.OnUpdateCasInfoCommand());
                }
                return m_updateCasInfoCommand;
            }
        }

        #endregion

        #region コマンドメソッド
        public void OnUpdateCasInfoCommand()
        {
            UpdateCasInfoAndCasState();
        }
        #endregion
        #endregion

        #region 設定反映

        /// <summary>
        /// Reads the current card state when settings are loaded and always reports 0.
        /// </summary>
        protected override int ReadSettings()
        {
            UpdateCasInfoAndCasState();

            return 0;
        }

        void UpdateCasInfoAndCasState()
        {
            // Cleared first so that a flag left over from an earlier result 81 does not outlive a
            // successful read.
            m_isTunerlessMode = false;

            CasInfo casInfo;
            CasState casState;

            // Fills both out values and returns a result code that decides whether they are used.
            int result = LayerManager.GetInstance().IAppSetting.GetCasInfo(out casInfo, out casState);

            // Codes 0, 11 and 81 all accept the returned values, which cover the invalid values
            // for 11 and 81. Any other code keeps the previous values and raises no notification.
            switch (result)
            {
                case 0:     // CAS番号を正常に取得できた
                case 11:    // CAS番号を取得できなかった場合は、無効値をセットする
                case 81:    // チューナーに接続されていない場合は、無効値をセットする
                    m_casInfo = casInfo;
                    // The derived string properties are raised by name because they compute from
                    // m_casInfo and have no backing fields of their own.
                    OnPropertyChanged("CasInfo");
                    OnPropertyChanged("CardDiscrimination");
                    OnPropertyChanged("CardId");
                    OnPropertyChanged("GroupId");

                    m_casState = casState;
                    // The flag is set before CasStateString is raised, so the bound text re-reads
                    // it and switches to the connection message.
                    if (result == 81)
                    {
                        m_isTunerlessMode = true;
                    }
                    OnPropertyChanged("CasState");
                    OnPropertyChanged("CasStateString");
                    break;

                default:
                    // 処理なし
                    break;
            }
        }

        /// <summary>
        /// Only CasStateChanged triggers a refresh; all other application events are ignored.
        /// </summary>
        void CasPreferViewModel_NotifyAppEvent(object sender, AppEventArgs e)
        {
            switch (e.AppEvent)
            {
                case AppEvent.CasStateChanged:
                    UpdateCasInfoAndCasState();
                    break;

                default:
                    break;
            }
        }
        
        /// <summary>
        /// True only after the last accepted GetCasInfo call returned 81.
        /// </summary>
        bool m_isTunerlessMode = false;

        #endregion

        #region アクティブ／非アクティブ処理
        public override void ActiveWorkspace(PreferWorkspaceViewModel oldSubWorkspace)
        {
            AppTrace.Debug("A-CAS/B-CASカード情報アクティブ処理開始", CATEGORY);
            base.ActiveWorkspace(oldSubWorkspace);
            // Each activation adds one handler and the matching InactiveWorkspace removes it, so
            // the calls must pair to avoid duplicate refreshes.
            LayerManager.GetInstance().NotifyAppEvent += CasPreferViewModel_NotifyAppEvent;
            AppTrace.Debug("A-CAS/B-CASカード情報アクティブ処理完了", CATEGORY);
        }

        public override void InactiveWorkspace(PreferWorkspaceViewModel newSubWorkspace)
        {
            AppTrace.Debug("A-CAS/B-CASカード情報非アクティブ処理開始", CATEGORY);
            // Detached before the base deactivation runs, so no card event refreshes the page
            // while it is being deactivated.
            LayerManager.GetInstance().NotifyAppEvent -= CasPreferViewModel_NotifyAppEvent;
            base.InactiveWorkspace(newSubWorkspace);
            AppTrace.Debug("A-CAS/B-CASカード情報非アクティブ処理完了", CATEGORY);
        }
        #endregion
    }
}
