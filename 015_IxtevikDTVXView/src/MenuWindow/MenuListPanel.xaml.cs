/*
 * Hosts the viewer's menu bar. On load it wires the menu item click handlers to the application's
 * current viewer, which is cast to MainWindow, and it keeps the topmost item's header in step with
 * that viewer's Topmost property. When a submenu opens, its radio-style children are checked to
 * match the active TabViewModel settings. MenuItem_Checked then keeps only one child checked per
 * submenu. Mouse moves on the menu while it holds capture are forwarded through
 * MenuCapturedMouseMove.
 */
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.View.MainViewer;
using Ixtevik.DTV_X.View.RemoconWindow;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtevik.DTV_X.View.MenuWindow
{
    /// <summary>
    /// MenuListPanel.xaml の相互作用ロジック
    /// </summary>
    /// 
    public partial class MenuListPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised only from menuMenu_MouseMove, and only while menuMenu has mouse capture and at
        /// least one handler is attached.
        /// </summary>
        public event System.Windows.Input.MouseEventHandler MenuCapturedMouseMove;

        /// <summary>
        /// WPF can raise Loaded more than once for the same control, so this flag keeps the click
        /// lambdas from being attached twice, which would run each action twice per click.
        /// </summary>
        private bool menuClickHandlersAdded;

        public MenuListPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a TabViewModel, and the SubmenuOpened handlers dereference
        /// it without a check.
        /// </summary>
        private TabViewModel ViewModel => DataContext as TabViewModel;

        public bool IsMenuFocused => this.menuMenu.IsFocused;

        public void SetMenuFocus()
        {
            this.menuMenu.Focus();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BaseViewer viewer = (Application.Current as App).CurrentViewer;
            // Lets the topmost header follow Topmost changes made anywhere, not only through this
            // menu.
            viewer.PropertyChanged += BaseViewer_PropertyChanged;
            SetMenuFocus();

            // On a repeat load the handlers are already attached, so only the header text is
            // resynced to the viewer's current Topmost value.
            if (this.menuClickHandlersAdded)
            {
                this.mitmTopMost.Header = (Application.Current as App).CurrentViewer.Topmost ? "最前面解除" : "常に最前面表示";
                return;
            }
            this.menuClickHandlersAdded = true;

            // Captured once by every lambda below; the cast yields null if the current viewer is
            // not a MainWindow.
            MainWindow mainWin = (Application.Current as App).CurrentViewer as MainWindow;
            this.mitmContensList.Click += (sdr, args) =>
            {
                // The five list items differ only in the PanelType passed along with the mouse
                // viewer type.
                mainWin.SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.MouseViewer, PanelType.ContentsList);
                args.Handled = true;
            };

            this.mitmReservationList.Click += (sdr, args) =>
            {
                mainWin.SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.MouseViewer, PanelType.ReservationList);
                args.Handled = true;
            };

            this.mitmProgramList.Click += (sdr, args) =>
            {
                mainWin.SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.MouseViewer, PanelType.ProgramList);
                args.Handled = true;
            };

            this.mitmAutoRecord.Click += (sdr, args) =>
            {
                mainWin.SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.MouseViewer, PanelType.ProgramSearch);
                args.Handled = true;
            };

            this.mitmDetail.Click += (sdr, args) =>
            {
                mainWin.SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.MouseViewer, PanelType.DetailInfo);
                args.Handled = true;
            };

            this.mitmTopMost.Click += (sdr, args) =>
            {
                // Reads the current viewer at click time rather than using the captured mainWin.
                // The header then changes through BaseViewer_PropertyChanged, not here.
                BaseViewer selectedViewer = (Application.Current as App).CurrentViewer;
                selectedViewer.Topmost = !selectedViewer.Topmost;
                args.Handled = true;
            };
            this.mitmTopMost.Header = (Application.Current as App).CurrentViewer.Topmost ? "最前面解除" : "常に最前面表示";

            this.itmMinimize.Click += (sdr, args) =>
            {
                mainWin.GoToMinimize();
                args.Handled = true;
            };

            this.itmMaximize.Click += (sdr, args) =>
            {
                // Acts as a toggle: a maximized window returns to normal, and any other state,
                // minimized included, goes to maximized.
                if (mainWin.WindowState == System.Windows.WindowState.Maximized)
                {
                    mainWin.GoToNormal();
                }
                else
                {
                    mainWin.GoToMaximize();
                }
                args.Handled = true;
            };

            this.mitmSubtitle.Click += (sdr, args) =>
            {
                // These four parent items only mark their own click handled. Their selections come
                // from their children and MenuItem_Checked.
                args.Handled = true;
            };

            this.mitmVideo.Click += (sdr, args) =>
            {
                args.Handled = true;
            };

            this.mitmAudio.Click += (sdr, args) =>
            {
                args.Handled = true;
            };

            this.mitmZoom.Click += (sdr, args) =>
            {
                args.Handled = true;
            };

            this.mitmPrefer.Click += (sdr, args) =>
            {
                BaseViewer selectedViewer = (Application.Current as App).CurrentViewer;

                // Topmost is cleared every time this item is used, even when an existing
                // preferences window is only activated.
                if (selectedViewer.Topmost)
                {
                    selectedViewer.Topmost = false;
                }

                App theApp = Application.Current as App;
                // At most one preferences window is used: an existing one is brought forward, and
                // a new one is created only when CanTransit allows it.
                PreferView preferView = theApp.FindExistingWindow<PreferView>() as PreferView;
                if (preferView == null)
                {
                    if (!theApp.CanTransit())
                    {
                        return;
                    }

                    MainWindowViewModel mainWinVm = mainWin.DataContext as MainWindowViewModel;
                    // If any tab is both recording and DMS recording, the user must confirm with a
                    // yes/no dialog. Answering no leaves everything unchanged, and answering yes
                    // stops DMS recording before the window is created.
                    bool isDMSrecording = mainWinVm.TabViewModels.Any(tab => (tab.IsRecording && tab.IsDMSRecording));

                    if (isDMSrecording)
                    {
                        if (!DialogManager.GetInstance().ShowOKCancelDialogForView(DialogManager.MSG14_xx,
                                DialogType.YesNo, false))
                        {
                            return;
                        }

                        mainWinVm.StopDMSRecord();
                    }

                    Window win = mainWin.CreatePreferView();
                    win.Show();
                }
                else
                {
                    preferView.Activate();
                }

                // The early returns above skip this line, so a refused or cancelled open leaves
                // the click unhandled.
                args.Handled = true;
            };

            this.mitmGotoWaitMode.Click += (sdr, args) =>
            {
                // Handed to SetZeroVideoAndCall, which receives the close step as a callback
                // instead of the window being closed here.
                Func<bool> closeAfterTask = () =>
                {
                    Application.Current.MainWindow.Close();
                    return true;
                };

                mainWin.SetZeroVideoAndCall(closeAfterTask);
                args.Handled = true;
            };
        }

        private void BaseViewer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Topmost")
            {
                BaseViewer selectedViewer = (Application.Current as App).CurrentViewer;
                // Guards against the notification arriving before the named menu item exists.
                if (this.mitmTopMost != null)
                {
                    if (selectedViewer.Topmost)
                    {
                        this.mitmTopMost.Header = "最前面解除";
                    }
                    else
                    {
                        this.mitmTopMost.Header = "常に最前面表示";
                    }
                }
            }
        }

// サブメニュー表示時のセレクタ位置表示更新
        #region サブメニュー表示時のセレクタ位置表示更新

        private void mitmSubtitle_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            SubtitleType subtitleType = this.ViewModel.ActiveSubtitle;

            foreach (MenuItem mitmSubtitleChild in this.mitmSubtitle.Items)
            {
                // The unboxing cast needs each child's Tag to hold exactly a SubtitleType. A null
                // or differently typed Tag throws.
                mitmSubtitleChild.IsChecked = (SubtitleType)mitmSubtitleChild.Tag == subtitleType;
            }
        }

        private void mitmVideo_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            byte videoComponentTag = this.ViewModel.ActiveVideoComponentTag;

            foreach (MenuItem mitmVideoChild in this.mitmVideo.Items)
            {
                // Tag must be a boxed byte; a boxed int with the same value would throw
                // InvalidCastException.
                mitmVideoChild.IsChecked = (byte)mitmVideoChild.Tag == videoComponentTag;
            }
        }

        private void mitmAudio_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            var audioType = this.ViewModel.ActiveAudioTypeInfo;

            // When no audio info is available, the children keep whatever check state they already
            // had.
            if (audioType != null)
            {
                foreach (MenuItem mitmAudioChild in this.mitmAudio.Items)
                {
                    // Both fields must match. Two children with the same component tag but
                    // different DualMono values are therefore separate choices, and only one is
                    // checked.
                    mitmAudioChild.IsChecked = ((AudioTypeInfo)mitmAudioChild.Tag).AudioComponentTag == audioType.AudioComponentTag
                                             && ((AudioTypeInfo)mitmAudioChild.Tag).DualMono == audioType.DualMono;
                }
            }
        }

        private void mitmZoom_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            VideoWideModeType videoWideModeType = this.ViewModel.VideoWideModeType;

            foreach (MenuItem mitmZoomChild in this.mitmZoom.Items)
            {
                mitmZoomChild.IsChecked = (VideoWideModeType)mitmZoomChild.Tag == videoWideModeType;
            }
        }

        #endregion


// IsChecked プロパティの相互通知対応
        #region IsChecked プロパティの相互通知対応

        private void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            // CheckBoxオンリーのメニューのみの機能で、子は1つしかチェックされない為、
            // MenuItem_CheckedはRadio MenuItemのParentのみに登録しておくこと

            MenuItem checkedItem = e.OriginalSource as MenuItem;
            // Checked is a routed event, so OriginalSource is the child item that was just
            // checked, while this handler sits on its parent.
            if (checkedItem == null)
            {
                AppTrace.Warn($"MenuItem_Checked() : 無効な呼び出し(発生元がMenuItemではない)", "[V:Common]");
                return;
            }
            // Source is the element the handler is registered on, the parent whose Items are the
            // siblings.
            ItemsControl items = e.Source as ItemsControl; // このmenuメニューSourceはISubmenuHeaderで定義されていて実装クラスはMenuItem/ContextMenu
            if (items == null)
            {
                AppTrace.Warn($"MenuItem_Checked() : 無効な呼び出し(イベント登録先が違う)", "[V:Common]");
                return;
            }

            // e.Sourceがitemsに入れているなら、intemsが持っている子は兄弟であるので、それらのIsChecked=falseに設定する
            // 上位階層に辿らないのは、他のRasioMenu抱きあわせのしがらみを回避する為。
            foreach (var item in items.Items.Cast<MenuItem>().Where(item => checkedItem != item))
            {
                // Only siblings at this level are unchecked, and the just-checked item is skipped.
                // Cast<MenuItem> throws if the parent holds any non-MenuItem child. Setting false
                // raises Unchecked rather than Checked, so this handler does not re-enter.
                item.IsChecked = false;
            }
        }

        #endregion

        private void menuMenu_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves outside a capture are not forwarded, and the null check avoids raising
            // the event with no subscribers.
            if (this.menuMenu.IsMouseCaptured && this.MenuCapturedMouseMove != null)
            {
                this.MenuCapturedMouseMove(sender, e);
            }
        }
    }
}
