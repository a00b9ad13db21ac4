/*
 * Backs the text super settings page: the display mode as a CaptionMode and the language as a
 * LanguageTag. Each is exposed both as its enum and as an int, and every setter of a pair writes
 * the same field and notifies both names. ReadSettings loads from AppSetting after rewriting a
 * stored ForcedOn as Enable, without marking IsSettingChanged. WriteSettings writes both fields
 * back. GetInstance and Workspace share one lazily created instance.
 */
using Ixtevik.DTV_X.Types;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 文字スーパー設定画面ビューモデルクラス
    /// </summary>
    public class SuperPreferViewModel : PreferWorkspaceViewModel
    {
        #region 定数
        /// <summary>
        /// 画面名
        /// </summary>
        private const string _displayName = "文字スーパー";
        /// <summary>
        /// 概要文字列
        /// </summary>
        private const string _preface = "文字スーパーの表示を設定します。\n「文字スーパー言語」は文字スーパーが複数ある場合の表示言語を選択します。番組によって字幕の言語や種類が異なります。また、文字スーパーが1つだけの場合は、第1言語の文字スーパーが表示されます。";


        #endregion 定数
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        private static SuperPreferViewModel _superPreferViewModel = null;
        /// <summary>
        /// シングルトンコンストラクタ。
        /// </summary>
        private SuperPreferViewModel()
        {
        }
        /// <summary>
        /// 文字スーパー設定画面のインスタンスを返す。
        /// </summary>
        /// <returns>コンフィグのインスタンス</returns>
        public static SuperPreferViewModel GetInstance()
        {
            // The instance is created on the first call, and every later call returns the same
            // object.
            if (_superPreferViewModel == null)
            {
                _superPreferViewModel = new SuperPreferViewModel();
            }
            return _superPreferViewModel;
        }
        #region PreferWorkspaceViewModel (パブリックメソッドの実装、および抽象メソッドと同じ型と引数とを持ったメソッドの定義)
        /// <summary>
        /// 画面名
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
        /// <summary>
        /// 概要文字列
        /// </summary>
        public string Preface
        {
            get { return _preface; }
        }
        /// <summary>
        /// 実際に画面を表示するためのViewに対して公開しているプロパティ。
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                return _superPreferViewModel;
            }
        }
        /// <summary>
        /// 文字スーパー表示を取得または設定
        /// </summary>
        private CaptionMode m_textSuperMode;
        public CaptionMode TextSuperMode
        {
            get
            {
                return m_textSuperMode;
            }
            set
            {
                if (m_textSuperMode != value)
                {
                    // TextSuperMode and TextSuperModeInt share m_textSuperMode, so a change
                    // through either raises both notifications.
                    IsSettingChanged = true;
                    m_textSuperMode = value;
                    OnPropertyChanged("TextSuperMode");
                    OnPropertyChanged("TextSuperModeInt");
                }
            }
        }

        /// <summary>
        /// 文字スーパー言語を取得または設定
        /// </summary>
        private LanguageTag m_textSuperLanguageTag;
        public LanguageTag TextSuperLanguageTag
        {
            get
            {
                return m_textSuperLanguageTag;
            }
            set
            {
                if (m_textSuperLanguageTag != value)
                {
                    IsSettingChanged = true;
                    m_textSuperLanguageTag = value;
                    OnPropertyChanged("TextSuperLanguageTag");
                    OnPropertyChanged("TextSuperLanguageTagInt");
                }
            }
        }
        /// <summary>
        /// 文字スーパー表示の列挙型対応Integer値
        /// </summary>
        public int TextSuperModeInt
        {
            get
            {
                return (int)m_textSuperMode;
            }

            set
            {
                // The cast to CaptionMode has no range check, so any int is stored, including one
                // that names no member. An unchanged number does nothing.
                if ((int)m_textSuperMode != value)
                {
                    IsSettingChanged = true;
                    m_textSuperMode = (CaptionMode)value;
                    OnPropertyChanged("TextSuperMode");
                    OnPropertyChanged("TextSuperModeInt");
                }
            }
        }
        /// <summary>
        /// 文字スーパー言語の列挙型対応Integer値
        /// </summary>
        public int TextSuperLanguageTagInt
        {
            get
            {
                return (int)m_textSuperLanguageTag;
            }

            set
            {
                // Works through the integer value of LanguageTag, with no check that the number
                // names a defined member.
                if ((int)m_textSuperLanguageTag != (int)value)
                {
                    IsSettingChanged = true;
                    m_textSuperLanguageTag = (LanguageTag)value;
                    OnPropertyChanged("TextSuperLanguageTag");
                    OnPropertyChanged("TextSuperLanguageTagInt");
                }
            }
        }

        /// <summary>
        /// 設定情報を格納する。
        /// </summary>
        /// <returns>正常終了 0/0以外 エラー発生</returns>
        protected override int WriteSettings()
        {
            // Both values are written whether or not they changed, and 0 is returned every time.
            AppSetting.TextSuperMode = m_textSuperMode;
            AppSetting.TextSuperLanguageTag = m_textSuperLanguageTag;

            return 0;
        }
        /// <summary>
        /// TVAppの設定マネージャを参照して設定情報としてビューモデルが保持しているすべてのプロパティに値を読み込む。
        /// </summary>
        /// <returns>処理結果 0:正常終了 0以外:エラー発生</returns>
        protected override int ReadSettings()
        {
            // 常に表示が設定されていた場合は選択モードで表示する。
            if (AppSetting.TextSuperMode == CaptionMode.ForcedOn)
            {
                // AppSetting itself is rewritten, so a stored ForcedOn becomes Enable as soon as
                // the page loads, even without a save.
                AppSetting.TextSuperMode = CaptionMode.Enable;
            }

            // Assigning the fields directly keeps loading from setting IsSettingChanged. The four
            // notifications refresh both forms of each value.
            this.m_textSuperMode = AppSetting.TextSuperMode;
            this.m_textSuperLanguageTag = AppSetting.TextSuperLanguageTag;
            OnPropertyChanged("TextSuperMode");
            OnPropertyChanged("TextSuperModeInt");
            OnPropertyChanged("TextSuperLanguageTag");
            OnPropertyChanged("TextSuperLanguageTagInt");
            return 0;
        }

        #endregion
    }
}
