/*
 * Backs the 3D video settings page, which holds the 3D display mode and the reversal flag.
 * ReadSettings copies both values from AppSetting into the fields, first rewriting a stored
 * FlatMode as HalfMode, and then raises change notifications. The public setters mark
 * IsSettingChanged only on a real change, and WriteSettings copies both fields back
 * unconditionally. GetInstance and Workspace share one lazily created instance.
 */
using System;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 3D映像設定画面のビューモデルクラス
    /// </summary>
    public class SolidModePreferViewModel : PreferWorkspaceViewModel
    {
            #region 定数
            /// <summary>
            /// 画面の名称
            /// </summary>
            private const string strDisplayName = "3D映像";
            /// <summary>
            /// 概要文字列
            /// </summary>
            private const string strPreface = "3D映像の表示方法を設定します。\n3D映像の視聴には、対応ディスプレイやメガネなどを使用する必要があります。";
            #endregion 定数
            /// <summary>
            /// シングルトンインスタンス
            /// </summary>
            private static SolidModePreferViewModel solidModePreferViewModel = null;
            /// <summary>
            /// シングルトンコンストラクタ。
            /// </summary>
            private SolidModePreferViewModel()
            {
            }
            /// <summary>
            /// 3D映像設定画面のインスタンスを返す。
            /// </summary>
            /// <returns>コンフィグのインスタンス</returns>
            public static SolidModePreferViewModel GetInstance()
            {
                // The instance is created on the first call, and every later call returns the same
                // object.
                if (solidModePreferViewModel == null)
                {
                    solidModePreferViewModel = new SolidModePreferViewModel();
                }
                return solidModePreferViewModel;
            }
            #region PreferWorkspaceViewModel (パブリックメソッドの実装、および抽象メソッドと同じ型と引数とを持ったメソッドの定義)
            /// <summary>
            /// 画面名
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    return strDisplayName;
                }
            }
            /// <summary>
            /// 概要文字列
            /// </summary>
            public string Preface
            {
                get { return strPreface; }
            }
            /// <summary>
            /// 実際に画面を表示するためのViewに対して公開しているプロパティ。
            /// </summary>
            public WorkspaceViewModel Workspace
            {
                get
                {
                    return solidModePreferViewModel;
                }
            }
            /// <summary>
            /// 3D映像設定を取得または設定
            /// </summary>
            private AppSolidMode m_appSolidMode;
            public AppSolidMode AppSolidMode
            {
                get
                {
                    return m_appSolidMode;
                }
                set
                {
                    // A real change sets IsSettingChanged, stores the value and notifies the view.
                    // Assigning the current value does nothing.
                    if (m_appSolidMode != value)
                    {
                        IsSettingChanged = true;
                        m_appSolidMode = value;
                        OnPropertyChanged("AppSolidMode");
                    }
                }
            }

            /// <summary>
            /// 3D映像反転モード設定を取得または設定
            /// </summary>
            private bool m_isSolideReversalMode;
            public bool IsSolideReversalMode
            {
                get
                {
                    return m_isSolideReversalMode;
                }
                set
                {
                    if (m_isSolideReversalMode != value)
                    {
                        IsSettingChanged = true;
                        m_isSolideReversalMode = value;
                        OnPropertyChanged("IsSolideReversalMode");
                    }
                }
            }


            /// <summary>
            /// 設定情報を格納する。
            /// </summary>
            /// <returns>正常終了 0/0以外 エラー発生</returns>
            protected override int WriteSettings()
            {
                // Both values are written whether or not they changed. There is no failure path,
                // so the method returns 0 every time.
                AppSetting.AppSolidMode = this.m_appSolidMode;
                AppSetting.SolidModeReversalFlag = this.m_isSolideReversalMode;

                return 0;
            }
            /// <summary>
            /// TVAppの設定マネージャを参照して設定情報としてビューモデルが保持しているすべてのプロパティに値を読み込む。
            /// </summary>
            /// <returns>処理結果 0:正常終了 0以外:エラー発生</returns>
            protected override int ReadSettings()
            {
                // 2D(平面)は非表示にされているので2D(Half)に変更する
                if (AppSetting.AppSolidMode == AppSolidMode.FlatMode)
                {
                    // The stored setting itself is rewritten, not just the field. After loading,
                    // AppSetting holds HalfMode even if the user never saves this page.
                    AppSetting.AppSolidMode = AppSolidMode.HalfMode;
                }

                // The fields are set directly, bypassing the setters, so loading does not set
                // IsSettingChanged. The two notifications that follow refresh the bound view.
                m_appSolidMode = AppSetting.AppSolidMode;
                m_isSolideReversalMode = AppSetting.SolidModeReversalFlag;
                OnPropertyChanged("AppSolidMode");
                OnPropertyChanged("IsSolideReversalMode");
                return 0;
            }

            #endregion
    }
}
