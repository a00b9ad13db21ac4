/*
 * Backs the subtitle settings page: the display mode as a CaptionMode and the language as a
 * LanguageTag. Each is exposed both as its enum and as an int, and every setter of a pair writes
 * the same field and notifies both names, so bindings to either form stay in step. ReadSettings
 * loads from AppSetting, first rewriting a stored ForcedOn as Enable, without marking
 * IsSettingChanged. WriteSettings writes both fields back. GetInstance and Workspace share one
 * lazily created instance.
 */
using Ixtevik.DTV_X.Types;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 字幕設定画面ビューモデルクラス
    /// </summary>
    public class SubtitlePreferViewModel : PreferWorkspaceViewModel
    {
            #region 定数
            /// <summary>
            /// 画面名
            /// </summary>
            private const string _displayName = "字幕";
            /// <summary>
            /// 概要文字列
            /// </summary>
            private const string _preface = "字幕対応番組での字幕表示を設定します。\n「字幕言語」は字幕が複数ある番組での表示言語を選択します。番組によって字幕の言語や種類が異なります。また、字幕が1つだけの場合は、第1言語の字幕が表示されます。";


            #endregion 定数
            /// <summary>
            /// シングルトンインスタンス
            /// </summary>
            private static SubtitlePreferViewModel _subtitlePreferViewModel = null;
            /// <summary>
            /// シングルトンコンストラクタ。
            /// </summary>
            private SubtitlePreferViewModel()
            {
            }
            /// <summary>
            /// 字幕設定画面のインスタンスを返す。
            /// </summary>
            /// <returns>コンフィグのインスタンス</returns>
            public static SubtitlePreferViewModel GetInstance()
            {
                // The instance is created on the first call, and every later call returns the same
                // object.
                if (_subtitlePreferViewModel == null)
                {
                    _subtitlePreferViewModel = new SubtitlePreferViewModel();
                }
                return _subtitlePreferViewModel;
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
                    return _subtitlePreferViewModel;
                }
            }
            /// <summary>
            /// 字幕表示を取得または設定
            /// </summary>
            private CaptionMode m_subtitleMode;
            public CaptionMode SubtitleMode
            {
                get
                {
                    return m_subtitleMode;
                }
                set
                {
                    if (m_subtitleMode != value)
                    {
                        // Both SubtitleMode and SubtitleModeInt read m_subtitleMode, so both names
                        // are notified on any change.
                        IsSettingChanged = true;
                        m_subtitleMode = value;
                        OnPropertyChanged("SubtitleMode");
                        OnPropertyChanged("SubtitleModeInt");
                    }
                }
            }

            /// <summary>
            /// 字幕言語を取得または設定
            /// </summary>
            private LanguageTag m_subtitleLanguageTag;
            public LanguageTag SubtitleLanguageTag
            {
                get
                {
                    return m_subtitleLanguageTag;
                }
                set
                {
                    if (m_subtitleLanguageTag != value)
                    {
                        IsSettingChanged = true;
                        m_subtitleLanguageTag = value;
                        OnPropertyChanged("SubtitleLanguageTag");
                        OnPropertyChanged("SubtitleLanguageTagInt");
                    }
                }
            }
            /// <summary>
            /// 字幕表示での列挙型対応Integer値
            /// </summary>
            public int SubtitleModeInt
            {
                get
                {
                    return (int)m_subtitleMode;
                }

                set
                {
                    // The int is cast to CaptionMode with no range check, so a number with no
                    // defined member is stored as it is. Setting the value the field already holds
                    // does nothing; any other number sets IsSettingChanged and raises both
                    // notifications.
                    if ((int)m_subtitleMode != value)
                    {
                        IsSettingChanged = true;
                        m_subtitleMode = (CaptionMode)value;
                        OnPropertyChanged("SubtitleMode");
                        OnPropertyChanged("SubtitleModeInt");
                    }
                }
            }
            /// <summary>
            /// 字幕言語の列挙型対応Integer値
            /// </summary>
            public int SubtitleLanguageTagInt
            {
                get
                {
                    return (int)m_subtitleLanguageTag;
                }

                set
                {
                    // Compares and stores through the integer value of LanguageTag. No check is
                    // made that the number names a defined member.
                    if ((int)m_subtitleLanguageTag != (int)value)
                    {
                        IsSettingChanged = true;
                        m_subtitleLanguageTag = (LanguageTag)value;
                        OnPropertyChanged("SubtitleLanguageTag");
                        OnPropertyChanged("SubtitleLanguageTagInt");
                    }
                }
            }

            /// <summary>
            /// 設定情報を格納する。
            /// </summary>
            /// <returns>正常終了 0/0以外 エラー発生</returns>
            protected override int WriteSettings()
            {
                // Both values are written unconditionally. There is no failure path, so 0 is
                // always returned.
                AppSetting.SubtitleMode = m_subtitleMode;
                AppSetting.SubtitleLanguageTag = m_subtitleLanguageTag;

                return 0;
            }
            /// <summary>
            /// TVAppの設定マネージャを参照して設定情報としてビューモデルが保持しているすべてのプロパティに値を読み込む。
            /// </summary>
            /// <returns>処理結果 0:正常終了 0以外:エラー発生</returns>
            protected override int ReadSettings()
            {
                // 常に表示が設定されていた場合は選択モードで表示する。
                if(AppSetting.SubtitleMode == CaptionMode.ForcedOn)
                {
                    // The stored setting itself is changed. After the page loads, AppSetting holds
                    // Enable instead of ForcedOn, even if the user saves nothing.
                    AppSetting.SubtitleMode = CaptionMode.Enable;
                }

                // The fields are set directly, so loading leaves IsSettingChanged untouched. All
                // four names are notified because each enum and int pair shares one field.
                this.m_subtitleMode = AppSetting.SubtitleMode;
                this.m_subtitleLanguageTag = AppSetting.SubtitleLanguageTag;
                OnPropertyChanged("SubtitleMode");
                OnPropertyChanged("SubtitleModeInt");
                OnPropertyChanged("SubtitleLanguageTag");
                OnPropertyChanged("SubtitleLanguageTagInt");
                return 0;
            }

            #endregion
    }
}
