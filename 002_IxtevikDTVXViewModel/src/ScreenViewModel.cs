/*
 * Holds the window handle that receives video for one tab and two visibility flags for the view to
 * bind to; each setter raises PropertyChanged only when the value actually changes, so repeated
 * equal assignments stay silent.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 映像を描画する画面の ViewModel (描画先ウィンドウと表示状態)
    /// </summary>
    public class ScreenViewModel : ViewModelBase
    {
        /// <summary>
        /// IntPtr.Zero means no target window yet; TabViewModel.StartPlay only writes non-zero
        /// handles here.
        /// </summary>
        private IntPtr m_videoWindowHandle = IntPtr.Zero;
        /// <summary>
        /// A new screen starts as visible and inside the display.
        /// </summary>
        private bool m_isScreenVisible = true;
        private bool m_withinScreen = true;

        /// <summary>
        /// 映像を描画するウィンドウのハンドル
        /// </summary>
        public IntPtr VideoWindowHandle
        {
            get { return m_videoWindowHandle; }
            set
            {
                if (m_videoWindowHandle != value)
                {
                    m_videoWindowHandle = value;
                    OnPropertyChanged("VideoWindowHandle");
                }
            }
        }

        /// <summary>
        /// 映像を表示するか (チャンネル切替中などは隠す)
        /// </summary>
        public bool IsScreenVisible
        {
            get { return m_isScreenVisible; }
            set
            {
                if (m_isScreenVisible != value)
                {
                    m_isScreenVisible = value;
                    OnPropertyChanged("IsScreenVisible");
                }
            }
        }

        /// <summary>
        /// 映像の領域がディスプレイの中にあるか (画面側が設定する)
        /// </summary>
        public bool WithinScreen
        {
            get { return m_withinScreen; }
            set
            {
                if (m_withinScreen != value)
                {
                    m_withinScreen = value;
                    OnPropertyChanged("WithinScreen");
                }
            }
        }
    }
}
