/*
 * Shows the notice board list and, only while the board state is NoProblem, copies the selected
 * notice's message into a text box and scrolls it back to the top. BoardStatusToStringConverter
 * turns a BoardState integer into the status text shown to the user. It finds the value's position
 * in one list and returns the string at the same position in a parallel list. The two lists must
 * therefore keep the same length and the same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of BoardPreferView.xaml
    /// </summary>
    public partial class BoardPreferView : UserControl
    {
        public BoardPreferView()
        {
            InitializeComponent();

            this.DataContext = BoardPreferViewModel.GetInstance();
        }

        /// <summary>
        /// 選択項目が変更された場合にお知らせの内容を更新する
        /// </summary>
        private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 受信完了状態のみ
            if (BoardPreferViewModel.GetInstance().BoardStatus == BoardPreferViewModel.BoardState.NoProblem)
            {
                // A change that only removes items adds nothing, so the previously shown message
                // stays in place.
                if (e.AddedItems.Count != 0)
                {
                    // When several items are added at once, only the first one's message is shown.
                    var selectedBoadInfo = (BoardInfo)e.AddedItems[0];
                    BoardInfoTextBox.Text = selectedBoadInfo.Message;
                    
                    // ここまでに、スクロールビューワーの自動スクロールがすでに行われている場合があるので、
                    // ScrollToTop() で問題ない
                    BoardInfoScrollViewer.ScrollToTop();
                }
            }
        }

        private void BoardInfoTextBox_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }

    /// <summary>
    /// ボード状態とテキスト情報の変換
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class BoardStatusToStringConverter : IValueConverter
    {
        private const string _msg13_10 = "録画中のため情報を取得できません。";
        private const string _msg13_12 = "まもなく予約録画が開始されるため、情報の取得を中断しました。";
        private const string _msg13_15 = "情報を取得しています…";
        private const string _msg13_16 = "新しいお知らせはありません。";
        private const string _msg13_40 = "ワイヤレスTVユニットに接続できないため、情報を取得できません。";
        private const string _msg13_44 = "ワイヤレスTVユニットとの通信が切断されました。";
        /// <summary>
        /// Previewing and DeviceBusy use one and two spaces rather than equal strings. ConvertBack
        /// takes the first matching index, so equal strings would make DeviceBusy come back as
        /// Previewing.
        /// </summary>
        private const string _previewing = " "; // プレビュー中でも情報取得可能なのでメッセージは不要
        private const string _deviceBusy = "  "; //  デバイスビジーでも情報取得可能なのでメッセージは不要

        public List<string> BoardStatusStringList
        {
            get { return m_boardStatusStringList; }
        }

        /// <summary>
        /// Looks up the state's index in m_boardStatusList and returns the text at that index. For
        /// example, Recording sits at index 3 and yields _msg13_10. A value missing from the list
        /// gives IndexOf -1, and the list indexer then throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return m_boardStatusStringList[m_boardStatusList.IndexOf((int)value)];
        }

        /// <summary>
        /// Runs the same lookup in reverse, from text position to state. Text that is not in the
        /// list also gives -1 and throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return m_boardStatusList[m_boardStatusStringList.IndexOf((string)value)];
        }

        /// <summary>
        /// The entries here pair one by one with m_boardStatusStringList, so an insertion in one
        /// list needs the matching insertion in the other.
        /// </summary>
        private List<int> m_boardStatusList = new List<int>
        {
            (int) BoardPreferViewModel.BoardState.NoProblem,
            (int) BoardPreferViewModel.BoardState.Scanning,
            (int) BoardPreferViewModel.BoardState.NotFound,
            (int) BoardPreferViewModel.BoardState.Recording,
            (int) BoardPreferViewModel.BoardState.Previewing,
            (int) BoardPreferViewModel.BoardState.Reserving,
            (int) BoardPreferViewModel.BoardState.DeviceBusy,
            (int) BoardPreferViewModel.BoardState.InTunerless,
            (int) BoardPreferViewModel.BoardState.ToTunerless
        };

        private List<string> m_boardStatusStringList = new List<string>
        {
            "", 
            _msg13_15,
            _msg13_16,
            _msg13_10, 
            _previewing,
            _msg13_12,
            _deviceBusy,
            _msg13_40,
            _msg13_44
        };
    }
}
