/*
 * Backs the playback page of the preferences, holding the skip-forward seconds, the skip-rewind
 * seconds and the remote-control skip method in memory. ReadSettings and WriteSettings override
 * base-class hooks and copy these values from and to AppSetting. Every setter returns early on an
 * equal value; otherwise it stores the value, sets IsSettingChanged and raises change
 * notifications for bindings. One shared instance is handed out through GetInstance. The two small
 * classes at the end pair an audio component tag with a dual-mono setting or with two language
 * codes.
 */
using System;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 再生設定タブビューモデルクラス
    /// </summary>
    public class PlayPreferViewModel : PreferWorkspaceViewModel
    {
        #region 定数

        /// <summary>
        /// 前書き（リモコンモードあり）
        /// </summary>
        private const string PREFACE_REMOCON = "再生操作の設定をします。" + "\n" + "再生をスキップするときの秒数を指定することができます。また、リモコンのスキップボタンを押したときに、番組の先頭/終端への移動または一定時間のどちらでスキップするかを選択できます。";
        /// <summary>
        /// 前書き（リモコンモードなし）
        /// </summary>
        private const string PREFACE_NONREMOCON = "再生操作の設定をします。" + "\n" + "再生をスキップするときの秒数を指定することができます。";

        /// <summary>
        /// 表示名
        /// </summary>
        private const string _displayName = "再生";

        #endregion

        #region メンバー変数

        /// <summary>
        /// 自インスタンス
        /// </summary>
        private static PlayPreferViewModel _playPreferViewModel;

        /// <summary>
        /// 前書き
        /// </summary>
        private string _preface = "再生操作の設定をします。" + "\n" + "再生をスキップするときの秒数を指定することができます。また、リモコンのスキップボタンを押したときに、番組の先頭/終端への移動または一定時間のどちらでスキップするかを選択できます。";
        /// <summary>
        /// 再生スキップ（早送り）秒数
        /// </summary>
        private uint m_skipForwardSec = 30;

        /// <summary>
        /// 再生スキップ（巻き戻し）秒数
        /// </summary>
        private uint m_skipRewindSec = 10;

        /// <summary>
        /// リモコンの再生スキップ方法
        /// </summary>
        private SkipType m_skipType = SkipType.Chapter;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private PlayPreferViewModel()
        {
            // The preface field starts out with the remote-control text and is replaced only when
            // remote mode is off. It is chosen once here, so a later change to AppConfig does not
            // alter the preface text.
            if (AppConfig.IsRemoconModeEnabled == false)
            {
                this._preface = PREFACE_NONREMOCON;
            }
        }

        #endregion

        #region インタフェース

        /// <summary>
        /// インスタンスを取得
        /// </summary>
        /// <returns></returns>
        public static PlayPreferViewModel GetInstance()
        {
            // The instance is built on the first call and returned on every later call, so edits
            // made on this page stay in that shared object between uses.
            if (_playPreferViewModel == null)
            {
                _playPreferViewModel = new PlayPreferViewModel();
            }
            return _playPreferViewModel;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 表示名を取得
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// 前書きを取得
        /// </summary>
        public string Preface
        {
            get
            {
                return this._preface;
            }
        }

        /// <summary>
        /// ワークスペースを取得
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                // This returns the static shared instance rather than this, which is the same
                // object whenever the view model was obtained through GetInstance.
                return _playPreferViewModel;
            }
        }

        /// <summary>
        /// 再生スキップ（早送り）秒数プロパティ
        /// </summary>
        public uint SkipForwardSec
        {
            get
            {
                return this.m_skipForwardSec;
            }
            set
            {
                // An equal value returns here, so an assignment that changes nothing neither marks
                // the settings as changed nor raises a notification.
                if (this.m_skipForwardSec == value)
                {
                    return;
                }
                this.m_skipForwardSec = value;
                // This marks unsaved edits, and only a real change of value reaches it.
                this.IsSettingChanged = true;
                base.OnPropertyChanged("SkipForwardSec");
            }
        }

        /// <summary>
        /// 再生スキップ（巻き戻し）秒数プロパティ
        /// </summary>
        public uint SkipRewindSec
        {
            get
            {
                return this.m_skipRewindSec;
            }
            set
            {
                if (this.m_skipRewindSec == value)
                {
                    return;
                }
                this.m_skipRewindSec = value;
                this.IsSettingChanged = true;
                base.OnPropertyChanged("SkipRewindSec");
            }
        }

        /// <summary>
        /// リモコンの再生スキップ方法プロパティ
        /// </summary>
        public SkipType SkipType
        {
            get
            {
                return this.m_skipType;
            }
            set
            {
                if (this.m_skipType == value)
                {
                    return;
                }

                this.m_skipType = value;
                this.IsSettingChanged = true;
                // SkipType and SkipTypeInt expose the same field, so both names are raised and
                // bindings on either one refresh.
                this.OnPropertyChanged("SkipType");
                this.OnPropertyChanged("SkipTypeInt");
            }
        }

        /// <summary>
        /// リモコンスキップ設定可能か
        /// </summary>
        public bool CanConfigureRemoconSkip
        {
            get
            {
                // A Retail destination always turns remote skip configuration off, whatever the
                // mode flag says; any other destination follows IsRemoconModeEnabled.
                if (AppConfig.AppDestination.Equals(AppDestination.Retail) == true)
                {
                    return false;
                }
                else
                {
                    return AppConfig.IsRemoconModeEnabled;
                }
            }
        }

        /// <summary>
        /// リモコンスキップ（int参照可能なプロパティ）
        /// </summary>
        public int SkipTypeInt
        {
            get
            {
                return (int)this.m_skipType;
            }
            set
            {
                // The comparison is done on the integer form, so a binding that writes back the
                // current index changes nothing.
                if ((int)this.m_skipType == value)
                {
                    return;
                }

                // A C# enum cast does not check its range, so the integer is stored as given, even
                // when no SkipType member has that value.
                this.m_skipType = (SkipType)value;
                this.IsSettingChanged = true;
                this.OnPropertyChanged("SkipType");
                this.OnPropertyChanged("SkipTypeInt");
            }
        }

        #endregion

        #region メソッド
        /// <summary>
        /// 設定を適用
        /// </summary>
        /// <returns>0：成功、0以外：失敗</returns>
        protected override int WriteSettings()
        {
            // The in-memory fields are copied to AppSetting without any check. This method has no
            // failure path and always returns 0.
            AppSetting.SkipForwardSec = this.m_skipForwardSec;
            AppSetting.SkipRewindSec = this.m_skipRewindSec;
            AppSetting.SkipType = this.m_skipType;

            return 0;
        }

        /// <summary>
        /// 設定を読み込み
        /// </summary>
        /// <returns>0：成功、0以外：失敗</returns>
        protected override int ReadSettings()
        {
            // The fields are assigned directly instead of through the setters, so loading does not
            // set IsSettingChanged. The notifications are raised afterwards so the bound views
            // show the loaded values.
            this.m_skipForwardSec = AppSetting.SkipForwardSec;
            this.m_skipRewindSec = AppSetting.SkipRewindSec;
            this.m_skipType = AppSetting.SkipType;

            this.OnPropertyChanged("SkipForwardSec");
            this.OnPropertyChanged("SkipRewindSec");
            this.OnPropertyChanged("SkipType");
            // SkipTypeInt gets its own notification because the direct field assignment skipped
            // the setter that would have raised it.
            this.OnPropertyChanged("SkipTypeInt");

            return 0;
        }
        #endregion
    }

    /// <summary>
    /// Pairs an audio component tag with its dual-mono setting as one settable value.
    /// </summary>
    public class AudioTypeInfo
    {
        public AudioTypeInfo(byte audioComponentTag, DualMono dualMono)
        {
            this.AudioComponentTag = audioComponentTag;
            this.DualMono = dualMono;
        }

        public byte AudioComponentTag { get; set; }
        public DualMono DualMono { get; set; }
    }

    /// <summary>
    /// Pairs a component tag with two language codes, Code1 and Code2.
    /// </summary>
    public class AudioComponentInfo
    {
        public AudioComponentInfo(byte tag, LanguageCode code1, LanguageCode code2)
        {
            this.Tag = tag;
            this.Code1 = code1;
            this.Code2 = code2;
        }

        public byte Tag { get; set; }
        public LanguageCode Code1 { get; set; }
        public LanguageCode Code2 { get; set; }
    }
}
