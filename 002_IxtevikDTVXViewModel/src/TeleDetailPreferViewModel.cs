/*
 * Backs the receiver settings page, which holds two switches: clock adjustment from broadcast time
 * and automatic following of frequency changes. Both are true until ReadSettings runs.
 * ReadSettings rebinds AppSetting to LayerManager's IAppSetting and loads both switches directly
 * into the fields. WriteSettings saves both, except that switching clock adjustment from on to off
 * needs the user's confirmation. If the user refuses, both switches revert to the stored values
 * and nothing is written.
 */
using Ixtevik.DTV_X.Model;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using System.Windows;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// テレビ詳細設定画面ビューモデルクラス
    /// </summary>
    public class TeleDetailPreferViewModel: PreferWorkspaceViewModel
    {
         /// <summary>
        /// 画面名
        /// </summary>
        private const string _displayName = "受信機";
        /// <summary>
        /// 概要文字列
        /// </summary>
        private const string _preface = "「自動時刻補正」を[ON]にすると、放送波の時間情報にあわせてパソコンの時計を調整します。\n「周波数変更自動追従」を[ON]にすると、放送局の周波数が変更された場合に、自動的に変更後の周波数に合わせて受信します。";
        /// <summary>
        /// メッセージ
        /// </summary>
        private const string MSG13_47 = "放送波の時刻情報とパソコンの時計にずれが生じると、予約録画に失敗するおそれがあります。よろしいですか？";
        /// <summary>
        /// トレース名
        /// </summary>
        private const string TRACE_NAME = "[TeleDetailPreferViewModel] [Setting]";
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        private static TeleDetailPreferViewModel _teleDetailPreferViewModel = null;

        /// <summary>
        /// 自動時刻補正設定（初期値：ON）
        /// </summary>
        private bool m_isDateTimeAutoAdjust = true;

        /// <summary>
        /// 周波数変更自動追従設定(初期値:ON)
        /// </summary>
        private bool m_isFrequencyAutoTuningPermission = true;

        /// <summary>
        /// シングルトンコンストラクタ。
        /// </summary>
        private TeleDetailPreferViewModel()
        {
        }
        /// <summary>
        /// テレビ詳細設定画面のインスタンスを返す。
        /// </summary>
        /// <returns>テレビ詳細設定のインスタンス</returns>
        public static TeleDetailPreferViewModel GetInstance()
        {
            // The instance is created on the first call, and every later call returns the same
            // object.
            if (_teleDetailPreferViewModel == null)
            {
                _teleDetailPreferViewModel = new TeleDetailPreferViewModel();
            }
            return _teleDetailPreferViewModel;
        }
        /// <summary>
        /// 画面名
        /// </summary>
        public override string DisplayName
        { get { return _displayName; } }
        /// <summary>
        /// 概要文字列
        /// </summary>
        public string Preface
        { get { return _preface; } }
        /// <summary>
        /// 実際に画面を表示するためのViewに対して公開しているプロパティ。
        /// </summary>
        public WorkspaceViewModel Workspace
        { get { return _teleDetailPreferViewModel; } }
        /// <summary>
        /// 自動時刻補正設定取得または設定
        /// </summary>
        public bool IsDateTimeAutoAdjust
        {
            get
            {
                return m_isDateTimeAutoAdjust;
            }
            set
            {
                // Returns early on an unchanged value, so only a real change marks
                // IsSettingChanged and notifies the view.
                if (m_isDateTimeAutoAdjust == value)
                {
                    return;
                }

                m_isDateTimeAutoAdjust = value;
                IsSettingChanged = true;
                OnPropertyChanged("IsDateTimeAutoAdjust");
            }
        }
        
        /// <summary>
        /// 周波数変更自動追従設定取得または設定
        /// </summary>
        public bool IsFrequencyAutoTuningPermission
        {
            get
            {
                return m_isFrequencyAutoTuningPermission;
            }
            set
            {
                if (m_isFrequencyAutoTuningPermission == value)
                {
                    return;
                }

                m_isFrequencyAutoTuningPermission = value;
                IsSettingChanged = true;
                OnPropertyChanged("IsFrequencyAutoTuningPermission");
            }
        }
        /// <summary>
        /// 設定情報を格納する。
        /// </summary>
        /// <returns>正常終了 0/0以外 エラー発生</returns>
        protected override int WriteSettings()
        {
            // The confirmation appears only for an on-to-off change: the page holds false while
            // the stored IAppSetting value is true. For example, stored true with page false asks,
            // while stored false with page false writes without asking.
            if ((!m_isDateTimeAutoAdjust) && LayerManager.GetInstance().IAppSetting.IsDateTimeAutoAdjust)
            {
                MessageBoxResult result = MessageBox.Show(MSG13_47,
                    string.Empty,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.None,
                    MessageBoxResult.No);
                // The default button is No, and any answer other than Yes takes the revert path.
                if (result != MessageBoxResult.Yes)
                {
                    // ユーザ拒否時処理
                    AppTrace.Debug("自動時刻補正ON→OFF : ユーザー拒否", TRACE_NAME);
                    // ON状態に戻す
                    m_isDateTimeAutoAdjust = LayerManager.GetInstance().IAppSetting.IsDateTimeAutoAdjust;
                    // The frequency switch is reverted as well, so a frequency change made
                    // together with the refused clock change is discarded. IsSettingChanged is not
                    // reset, and the method returns 0 without writing.
                    m_isFrequencyAutoTuningPermission = LayerManager.GetInstance().IAppSetting.IsFrequencyAutoTuningPermission;
                    OnPropertyChanged("IsDateTimeAutoAdjust");
                    OnPropertyChanged("IsFrequencyAutoTuningPermission");
                    return 0;
                }
                AppTrace.Debug("自動時刻補正ON→OFF : ユーザー許可", TRACE_NAME);
            }

            // Reached when no confirmation was needed or the user answered Yes. Both values are
            // written whether or not they changed.
            AppSetting.IsDateTimeAutoAdjust = m_isDateTimeAutoAdjust;
            AppSetting.IsFrequencyAutoTuningPermission = m_isFrequencyAutoTuningPermission;

            return 0;
        }
        /// <summary>
        /// TVAppの設定マネージャを参照して設定情報としてビューモデルが保持しているすべてのプロパティに値を読み込む。
        /// </summary>
        /// <returns>処理結果 0:正常終了 0以外:エラー発生</returns>
        protected override int ReadSettings()
        {
            // AppSetting is reassigned from LayerManager on every read, before the values are
            // taken from it.
            AppSetting = LayerManager.GetInstance().IAppSetting;

            // The fields are set directly, so loading does not mark IsSettingChanged. The
            // notifications that follow refresh the bound view.
            m_isDateTimeAutoAdjust = AppSetting.IsDateTimeAutoAdjust;
            m_isFrequencyAutoTuningPermission = AppSetting.IsFrequencyAutoTuningPermission;
            OnPropertyChanged("IsDateTimeAutoAdjust");
            OnPropertyChanged("IsFrequencyAutoTuningPermission");

            return 0;
        }
    }
}
