/*
 * Shows the channel list read from the program layer and, for the selected channel, the programmes
 * from now to one day ahead. Choosing a programme hands it to the transition mediator for the
 * detail panel, and Back or Escape asks the mediator to go back. Init fills the channel list and
 * relies on the list's SelectionChanged to call UpdateProgramList, so the programme list follows
 * the channel selection. The video host from AddVideoScreen is kept in a field and placed in the
 * picture-in-picture grid at once or, if the control is not loaded yet, by the Loaded handler.
 * Until SetMediator is called, transitions are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View.RemoconWindow
{
    /// <summary>
    /// リモコン画面の番組表パネル
    /// チャンネルの一覧と、選んだチャンネルの今から一日分の番組を表示する。番組を選ぶと番組詳細パネルへ、
    /// 戻るキーで前のパネルへ移る。DataContext はメインウインドウのビューモデル。
    /// </summary>
    public partial class PrgRemoteControl : UserControl, IViewPanel
    {
        private const string CATEGORY = "[V:PrgRemoteControl]";

        /// <summary>番組を表示する時間</summary>
        private static readonly TimeSpan ProgramListDuration = TimeSpan.FromDays(1);

        private ITransitionMediator m_mediator;
        /// <summary>
        /// Video host kept from AddVideoScreen until RemoveVideoScreen, and null while no video is
        /// attached.
        /// </summary>
        private WindowsFormsHost m_videoScreenForm;

        public PrgRemoteControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 番組表を読み込む
        /// </summary>
        /// <param name="isFirst">true: チャンネルの一覧から読み込み直す, false: 選んでいるチャンネルの番組だけ読み込み直す</param>
        public void Init(bool isFirst)
        {
            // An empty channel list is read again even when isFirst is false, so a panel whose
            // earlier read failed or returned nothing tries again here.
            if (isFirst || lbChannels.Items.Count == 0)
            {
                List<ChannelInfo> channels;
                // A failed read is logged and replaced by an empty list, so the channel list is
                // cleared rather than left stale.
                int result = LayerManager.GetInstance().IProgram.GetServiceList(out channels);
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("GetServiceList failed : " + result, CATEGORY);
                    channels = new List<ChannelInfo>();
                }
                lbChannels.ItemsSource = channels;
                // With no channels nothing can be selected, so UpdateProgramList below finds no
                // channel and clears the programme list.
                if (lbChannels.SelectedIndex < 0 && channels.Count > 0)
                {
                    // Selecting raises SelectionChanged, which reads the programmes.
                    lbChannels.SelectedIndex = 0;
                    return;
                }
            }
            UpdateProgramList();
        }

        /// <summary>
        /// 選んでいるチャンネルの、今から一日分の番組を表示する
        /// </summary>
        private void UpdateProgramList()
        {
            var channel = lbChannels.SelectedItem as ChannelInfo;
            var mainWindowViewModel = this.DataContext as MainWindowViewModel;
            // Without a selected channel, or without a MainWindowViewModel as DataContext, the
            // programme list is emptied instead of keeping another channel's programmes.
            if (channel == null || mainWindowViewModel == null)
            {
                lbPrograms.ItemsSource = null;
                return;
            }
            // Programmes are asked for by the channel's ServiceId, for a window starting now and
            // lasting ProgramListDuration. They are then narrowed to entries whose
            // ChannelServiceId matches the selected channel, and a null result shows as an empty
            // list.
            List<ContentMetadata> programs = mainWindowViewModel.SubWindowViewModel.ProgramListViewModel.GetProgramListMetadatas(
                ProgramListType.None, channel.ServiceId, DateTime.Now, ProgramListDuration);
            lbPrograms.ItemsSource = (programs ?? new List<ContentMetadata>())
                .Where(program => program.ChannelServiceId == channel.ChannelServiceId).ToList();
        }

        /// <summary>
        /// 選んだ番組の詳細パネルへ移る
        /// </summary>
        private void ShowSelectedProgramDetail()
        {
            var program = lbPrograms.SelectedItem as ContentMetadata;
            // Nothing happens when no programme is selected or no mediator has been set.
            if (program != null && m_mediator != null)
            {
                m_mediator.Transit(this, PanelType.DetailInfo, program);
            }
        }

        #region イベント処理
        private void PrgRemoteControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can run more than once, so the Contains check keeps the host from being added
            // to the grid twice. This is also where a host given before loading gets attached.
            if (m_videoScreenForm != null && !grdPinP.Children.Contains(m_videoScreenForm))
            {
                grdPinP.Children.Add(m_videoScreenForm);
            }
        }

        private void lbChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateProgramList();
        }

        private void lbPrograms_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ShowSelectedProgramDetail();
        }

        private void PrgRemoteControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Enter opens the detail only when focus is inside the programme list.
                    // Elsewhere the key is left unhandled so other controls still receive it.
                    if (lbPrograms.IsKeyboardFocusWithin)
                    {
                        ShowSelectedProgramDetail();
                        e.Handled = true;
                    }
                    break;
                case Key.Back:
                case Key.Escape:
                    // Without a mediator the key is left unhandled and routes on.
                    if (m_mediator != null)
                    {
                        m_mediator.Back();
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion

        #region IViewPanel メンバ
        public void SetMediator(ITransitionMediator mediator)
        {
            m_mediator = mediator;
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 映像を右上の小画面に表示する
        /// </summary>
        public void AddVideoScreen(WindowsFormsHost host)
        {
            m_videoScreenForm = host;
            // Before loading, the host is only stored, and the Loaded handler attaches it.
            if (this.IsLoaded)
            {
                grdPinP.Children.Add(host);
            }
            // NaN width and height mean automatic size, so the host fills the grid cell instead of
            // keeping a fixed size.
            host.Width = double.NaN;
            host.Height = double.NaN;
            grdPinP.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns the stored host, or null if there is none. The grid is hidden (its layout space
        /// is kept) and the field is cleared, so Loaded will not attach the host again.
        /// </summary>
        public WindowsFormsHost RemoveVideoScreen()
        {
            if (m_videoScreenForm != null)
            {
                grdPinP.Children.Remove(m_videoScreenForm);
            }
            WindowsFormsHost form = m_videoScreenForm;
            m_videoScreenForm = null;
            grdPinP.Visibility = Visibility.Hidden;
            return form;
        }

        /// <summary>
        /// 小画面の大きさは変わらないので、映像の大きさの変更は通知しない
        /// </summary>
        public event SizeChangedEventHandler VideoSizeChanged
        {
            // Handlers are discarded, so subscribers to this event are never called from this
            // panel.
            add { }
            remove { }
        }
        #endregion
    }
}
