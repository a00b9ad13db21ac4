/*
 * Base window for the dialogs: it holds the size values for the small layout and reports a dialog
 * type and a message that subclasses may override. It also hooks its own Closing event to look up
 * the dialog or main window that stays behind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.View.TaskTray;
using Ixtevik.DTV_X.View.Utility;

namespace Ixtevik.DTV_X.View.Dialog
{
    /// <summary>
    /// ダイアログのBaseクラスです。
    /// Popupに変更するときにはこのクラスを継承したPopupのクラスを使用するように改修すること。
    /// </summary>
    public class BaseDialog : Window
    {
        /// <summary>
        /// ダイアログの種類
        /// </summary>
        protected DialogType m_dialogType;

        /// <summary>
        /// 小：ダイアログ幅
        /// </summary>
        private double m_smallDialogWidth = 515;
        /// <summary>
        /// 小：ボタンサイズ幅
        /// </summary>
        protected double m_smallDialogButtonWidth = 103;
        /// <summary>
        /// 小：ボタンサイズ高さ
        /// </summary>
        protected double m_smallDialogButtonHeight = 35;
        /// <summary>
        /// 小：ボタンフォントサイズ
        /// </summary>
        protected double m_smallDialogButtonFontSize = 18;
        /// <summary>
        /// 小：ボタン領域サイズ高さ
        /// </summary>
        protected double m_smallDialogButtonAreaBorderHeight = 61;
        /// <summary>
        /// 小：ダイアログフォントサイズ
        /// </summary>
        protected double m_smallDialogFontSize = 18;



        /// <summary>
        /// テキスト領域全体マージン
        /// </summary>
        protected double m_textAreaMargin = 21;

        /// <summary>
        /// テキスト領域左右マージン
        /// </summary>
        protected double m_textLRAreaMargin = 31;

        public BaseDialog()
            : base()
        {
            // Hooked here so every subclass gets the closing handler; the handler unhooks itself,
            // so it runs at most once per instance.
            this.Closing += new System.ComponentModel.CancelEventHandler(BaseDialog_Closing);
        }

        /// <summary>
        /// ダイアログのメッセージを取得する
        /// </summary>
        public virtual string Message
        {
            // Subclasses override this; ProgressDialog returns the content of its text block.
            get { return String.Empty; }
        }

        public DialogType DialogType
        {
            get
            {
                // A DialogViewModel in DataContext wins; otherwise the m_dialogType field is used,
                // for example when DataContext is null or of another type.
                DialogViewModel dialogViewModel = DataContext as DialogViewModel;
                return ( dialogViewModel != null ) ? dialogViewModel.DialogType : m_dialogType;
            }
        }

        public virtual void SetDialogSize(DialogSize dialogSize)
        {
            AppTrace.Debug("Enter SetDialogSize : DialogSize = " + dialogSize, "[V:BaseDialog]");

            // Only Small changes anything here (width 515, font size 18); other sizes leave the
            // window as it is. ProgressDialog calls this first and then sizes its own controls.
            switch (dialogSize)
            {
                case DialogSize.Small:
                    this.Width = m_smallDialogWidth;
                    this.FontSize = m_smallDialogFontSize;
                    break;
                default:
                    break;
            }
            AppTrace.Debug("Exit SetDialogSize", "[V:BaseDialog]");
        }

        void BaseDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Copies the window collection to an array, then picks the last BaseDialog in it other
            // than this one, falling back to the main window when there is none.
            Window[] windows = new Window[Application.Current.Windows.Count];
            Application.Current.Windows.CopyTo(windows, 0);
            Window lastWindow = Array.FindLast<Window>(windows, w => w is BaseDialog && w != this);

            if ( lastWindow == null )
            {
                lastWindow = Application.Current.MainWindow;
            }

            if ( lastWindow != null )
            {
                Boolean isVisible = lastWindow.IsVisible;
            }

            Closing -= BaseDialog_Closing;
        }
    }
}
