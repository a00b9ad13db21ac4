/*
 * Holds two on/off settings for the preferences workspace: sending operation history and showing
 * recommended programs. ReadSettings loads both from AppSetting, WriteSettings stores both, and
 * the setters flag IsSettingChanged on real changes. On the simple preferences screen the history
 * switch is forced on when read. There, UpdateSettingChanged recomputes the changed flag by
 * comparing both fields with AppSetting.
 */
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.ViewModel.Properties;
using System;
using System.Windows;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 動作履歴送信のビューモデル
    /// </summary>
    public class CognitivePreferViewModel : PreferWorkspaceViewModel
    {
        private static CognitivePreferViewModel _cognitivePreferVM;

        /// <summary>表示名</summary>
        private const string _displayName = "動作履歴送信";

        /// <summary>冒頭文</summary>
        private const string _preface = "動作履歴の送信とオススメ番組の表示を設定します。\r\n動作履歴の送信を [ON] にすることで、より関連性の高いオススメを表示することが可能です。";

        #region private フィールド変数

        private Boolean _isEnable;

        /// <summary>
        /// Starts true until ReadSettings loads the stored value.
        /// </summary>
        private Boolean _isShowRecommend = true;

        #endregion

        /// <summary>
        /// プライベートコンストラクタ（シングルトン用）
        /// </summary>
        private CognitivePreferViewModel()
        {
        }

        /// <summary>
        /// インスタンス取得メソッド
        /// シングルトン
        /// </summary>
        /// <returns>シングルトン</returns>
        public static CognitivePreferViewModel GetInstance()
        {
            if (_cognitivePreferVM == null)
            {
                _cognitivePreferVM = new CognitivePreferViewModel();
            }

            return _cognitivePreferVM;
        }

        #region プロパティ

        /// <summary>
        /// ライセンス契約書
        /// </summary>
        public string LicenseAgreement
        {
            get
            {
                // The license text resource is used as a format string that receives
                // AppConfig.AppName.
                return String.Format(Properties.Resources.CognitiveLicenseAgreement, AppConfig.AppName);
            }
        }

        public override string DisplayName => _displayName;

        public string Preface => _preface;

        public WorkspaceViewModel Workspace => CognitivePreferViewModel._cognitivePreferVM;

        /// <summary>動作履歴送信</summary>
        public Boolean IsCognitiveEnable
        {
            get
            {
                return this._isEnable;
            }

            set
            {
                // Assigning the current value returns early, so the page is not marked changed.
                if (this._isEnable == value)
                {
                    return;
                }

                this._isEnable = value;
                this.IsSettingChanged = true;
                this.OnPropertyChanged("IsCognitiveEnable");
            }
        }

        /// <summary>オススメ番組表示</summary>
        public Boolean IsShowRecommend
        {
            get
            {
                return this._isShowRecommend;
            }

            set
            {
                if (this._isShowRecommend == value)
                {
                    return;
                }

                this._isShowRecommend = value;
                this.IsSettingChanged = true;
                this.OnPropertyChanged("IsShowRecommend");
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 設定を保存する
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int WriteSettings()
        {
            AppSetting.IsCognitiveEnable = this._isEnable;
            AppSetting.IsShowRecommend = this._isShowRecommend;

            return (Int32)Result.SUCCESS;
        }

        /// <summary>
        /// 設定情報を読み込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected override int ReadSettings()
        {
            this._isEnable = AppSetting.IsCognitiveEnable;
            this._isShowRecommend = AppSetting.IsShowRecommend;

            // 簡易設定画面では動作履歴送信をONにする
            if(this.IsSimplePrefer && !this._isEnable)
            {
                // Turned on in the field only, without setting IsSettingChanged. A later
                // UpdateSettingChanged sees the difference from AppSetting and marks the page
                // changed: stored false becomes field true, and the flag becomes true.
                this._isEnable = true;
            }

            // Both properties are raised, so views bound to either one refresh
            // from this call.
            this.OnPropertyChanged("IsCognitiveEnable");
            this.OnPropertyChanged("IsShowRecommend");

            return (Int32)Result.SUCCESS;
        }

        /// <summary>
        /// 設定変更の有無を更新する
        /// </summary>
        public void UpdateSettingChanged()
        {
            if (this.IsSimplePrefer)
            {
                // Becomes true when either field differs from AppSetting and false when both
                // match, whereas the setters only ever set it to true. Outside the simple screen
                // this method changes nothing.
                this.IsSettingChanged = !(this._isEnable == AppSetting.IsCognitiveEnable) || !(this._isShowRecommend == AppSetting.IsShowRecommend);
            }
        }
        #endregion

    }
}
