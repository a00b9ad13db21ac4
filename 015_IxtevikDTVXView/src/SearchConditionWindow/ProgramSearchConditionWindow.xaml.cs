/*
 * Lets the user build a detailed program search from a free-word box and several combo boxes
 * (broadcast type, service, genre, subgenre, time zone, free/paid), save it under a name, reload
 * or delete saved conditions, and start the search. It reads lists and registered conditions from
 * the SearchProgramListViewModel in DataContext. It hands the finished CommonSearchCondition and
 * the chosen key to the owning ProgramSearchUserControl through GetDetailSearchResult. On load it
 * fills the combos, builds the registered-key combo, snapshots the current values in
 * CaptureSettingValues, then either selects the previous key or applies the previous condition.
 * Each edit calls UpdateIsVisibleButton, which compares the controls with that snapshot to choose
 * which register, re-register and delete buttons show, and selection events re-run parts of this
 * chain, so the order of assignments matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace Ixtevik.DTV_X.View.SearchConditionWindow
{
    using Ixtevik.DTV_X.Model;
    using Ixtevik.DTV_X.View.Dialog;
    using Ixtevik.DTV_X.View.RemoconWindow.ProgramSearch;
    using Ixtevik.DTV_X.ViewModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// ProgramSearchConditionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgramSearchConditionWindow : BaseSearchConditionWindow
    {
        /// <summary>
        /// Control that receives the search: SilentSearch and btnStartSearch_Click both end by
        /// calling its GetDetailSearchResult with a condition and a key.
        /// </summary>
        ProgramSearchUserControl m_ownerControl = null;

        // コンストラクタ
        public ProgramSearchConditionWindow(SearchProgramListViewModel viewModel, ProgramSearchUserControl control, CommonSearchCondition previousSearchCondition, string registKey)
        {
            // DataContext is set before InitializeComponent so that handlers raised while the XAML
            // is built can already cast it to SearchProgramListViewModel.
            DataContext = viewModel;
            m_ownerControl = control;

            m_previousSearchCondition = previousSearchCondition;
            m_previousSearchKey = registKey;

            // Any later change to the registered conditions in the view model rebuilds the
            // registered-key combo through viewModel_PropertyChanged.
            viewModel.PropertyChanged += viewModel_PropertyChanged;

            // Placeholder that reports "unchanged" until CaptureSettingValues replaces it with a
            // real comparison; without it, UpdateIsVisibleButton would call a null delegate if a
            // control changed before the first snapshot.
            IsUpdatedSearchCondition = () => { return false; };

            this.InitializeComponent();

            this.Title = "番組詳細検索";
        }

        // 登録終了後の処理を行う
        public void AfterRegistSearchCondition(String searchKey)
        {
            // The registered-key combo is created by InitializeComponent, so a call that comes
            // before the XAML is loaded does nothing.
            if (cbRegistedSearchCondition == null)
            {
                return;
            }

            ComboBoxItem registedComboBoxItem = null;
            // Looks up the item whose text equals searchKey; searchKey must not be null, because
            // Equals is called on it.
            foreach (ComboBoxItem comboBoxItem in cbRegistedSearchCondition.Items)
            {
                if (searchKey.Equals((String)comboBoxItem.Content))
                {
                    registedComboBoxItem = comboBoxItem;
                    break;
                }
            }

            if (registedComboBoxItem == null)
            {
                return;
            }

            if (!cbRegistedSearchCondition.Items.Contains(registedComboBoxItem))
            {
                return;
            }

            int index = cbRegistedSearchCondition.Items.IndexOf(registedComboBoxItem);
            // Setting SelectedIndex raises cbRegistedSearchCondition_SelectionChanged when the
            // index changes, which loads the registered condition into the controls, takes a new
            // snapshot and updates the buttons.
            cbRegistedSearchCondition.SelectedIndex = index;
        }

        public void SilentSearch(String searchKey)
        {
            // Rebuilds the key list, which can also fill m_previousSearchCondition from the entry
            // stored under NotSelectedKey when it is still null, before that condition is passed
            // on.
            CreateRegistedKeyList();
            this.Close();
            // Searches with the stored previous condition and the given key without reading any of
            // the window's controls.
            m_ownerControl.GetDetailSearchResult(m_previousSearchCondition, searchKey);
        }

        // ボタンクリックイベントを手動で呼ぶ[F4]
        protected override Boolean ClickButtonByF4Command(RoutedEventArgs e)
        {
            // Buttons are checked in a fixed order and only the first focused one is clicked;
            // false tells the base class that no button had focus, so it can handle F4 itself.
            if (btnStartSearch.IsFocused == true)
            {
                this.btnStartSearch_Click(btnStartSearch, e);
                return true;
            }
            if (btnCancelSearch.IsFocused == true)
            {
                this.btnCancelSearch_Click(btnCancelSearch, e);
                return true;
            }

            if (btnRegistSearchCondition.IsFocused == true)
            {
                this.btnRegistSearchCondition_Click(btnRegistSearchCondition, e);
                return true;
            }
            if (btnReRegistSearchCondition.IsFocused == true)
            {
                this.btnReRegistSearchCondition_Click(btnReRegistSearchCondition, e);
                return true;
            }
            if (btnDeleteSearchCondition.IsFocused == true)
            {
                this.btnDeleteSearchCondition_Click(btnDeleteSearchCondition, e);
                return true;
            }
            return false;
        }

        // フリーワード欄でBackSpace押下とをチェック
        protected override Boolean IsFreeWordTextFocused() { return txtFreeword.IsFocused || txtFreeword.IsKeyboardFocused; }

        // コンボボックス cbXXX を閉じる
        protected override Boolean CloseComboboxByBackCommand(RoutedEventArgs e)
        {
            // Only the first open drop-down found is closed; focus goes back to its combo box and
            // the event is marked handled, so the back key does not go on to other handlers.
            if (cbBroadCastType.IsDropDownOpen)
            {
                cbBroadCastType.IsDropDownOpen = !cbBroadCastType.IsDropDownOpen;
                cbBroadCastType.Focus();
                e.Handled = true;
                return true;
            }
            else if (cbServiceName.IsDropDownOpen)
            {
                cbServiceName.IsDropDownOpen = !cbServiceName.IsDropDownOpen;
                cbServiceName.Focus();
                e.Handled = true;
                return true;
            }
            else if (cbGenre.IsDropDownOpen)
            {
                cbGenre.IsDropDownOpen = !cbGenre.IsDropDownOpen;
                cbGenre.Focus();
                e.Handled = true;
                return true;
            }
            else if (cbSubGenre.IsDropDownOpen)
            {
                cbSubGenre.IsDropDownOpen = !cbSubGenre.IsDropDownOpen;
                cbSubGenre.Focus();
                e.Handled = true;
                return true;
            }
            else if (cbTimeZone.IsDropDownOpen)
            {
                cbTimeZone.IsDropDownOpen = !cbTimeZone.IsDropDownOpen;
                cbTimeZone.Focus();
                e.Handled = true;
                return true;
            }
            else if (cbFreeCA.IsDropDownOpen)
            {
                cbFreeCA.IsDropDownOpen = !cbFreeCA.IsDropDownOpen;
                cbFreeCA.Focus();
                e.Handled = true;
                return true;
            }
            else if (cbRegistedSearchCondition.IsDropDownOpen)
            {
                cbRegistedSearchCondition.IsDropDownOpen = !cbRegistedSearchCondition.IsDropDownOpen;
                cbRegistedSearchCondition.Focus();
                e.Handled = true;
                return true;
            }
            return false;
        }

        // 検索条件を取得 
        protected override void CaptureSettingValues()
        {
            // 現在の検索条件保存する
            int index_broadcasttype = cbBroadCastType.SelectedIndex;
            // Indexes and text are copied into locals so the delegate below captures the values as
            // they are now, not the controls.
            int index_serviceName = cbServiceName.SelectedIndex;
            int index_genre = cbGenre.SelectedIndex;
            int index_subgenre = cbSubGenre.SelectedIndex;
            int index_timeZone = cbTimeZone.SelectedIndex;
            int index_freeCA = cbFreeCA.SelectedIndex;
            String str_freeword = txtFreeword.Text;

            // 変更されているかをチェックするメソッド作る
            IsUpdatedSearchCondition = delegate ()
            {
                // Each comparison is folded into one flag; any differing index or text makes the
                // delegate return true, and an untouched window returns false.
                bool areEquals = true;
                areEquals &= (index_broadcasttype == cbBroadCastType.SelectedIndex);
                areEquals &= (index_serviceName == cbServiceName.SelectedIndex);
                areEquals &= (index_genre == cbGenre.SelectedIndex);
                areEquals &= (index_subgenre == cbSubGenre.SelectedIndex);
                areEquals &= (index_timeZone == cbTimeZone.SelectedIndex);
                areEquals &= (index_freeCA == cbFreeCA.SelectedIndex);
                areEquals &= str_freeword.Equals(txtFreeword.Text);
                return !areEquals;
            };
        }

        // サービス名をBroadCastStation型へ変換 局名：対応サービスID
        protected override CommonSearchCondition.BroadCastStation ConvertServiceNameToBroadCastStation(String strDigitalNumberAndServiceName)
        {
            // A default station (ServiceId 0, per the comment below) stands for "no specific
            // service" and is returned for null or the "すべて" entry.
            CommonSearchCondition.BroadCastStation broadcaststation = new CommonSearchCondition.BroadCastStation();
            if ((strDigitalNumberAndServiceName == null) || (strDigitalNumberAndServiceName.Equals("すべて")))
            {
                // 対応するサービスがない場合は無し(サービスID=0)
                return broadcaststation;
            }

            // DigitalNumber + ServiceName形式の文字列からDigitalNumberとServiceNameを取得
            UInt32 digitalNumber = this.RemoveServiceNameAndConvert(strDigitalNumberAndServiceName);
            // The combo text holds a digital number and a service name; the base helpers split it
            // so both parts can be matched against the channel list.
            String serviceName = this.RemoveDigitalNumberString(strDigitalNumberAndServiceName);

            List<Ixtevik.DigitalTV.ChannelInfo> channelList = null;
            // Only the list stored under BroadcastType.All is searched, so a service is found
            // whatever broadcast type is selected.
            bool isExistServices = (DataContext as SearchProgramListViewModel).BroadcastServiceList.TryGetValue(CommonSearchCondition.BroadcastType.All, out channelList);
            if (isExistServices && channelList != null)
            {
                foreach (Ixtevik.DigitalTV.ChannelInfo info in channelList)
                {
                    // Both name and digital number must match; the loop does not stop at a match,
                    // so if several channels match, the last one's ID and name are kept.
                    if ((info.ServiceName != null) && (info.ServiceName.Equals(serviceName)))
                    {
                        if (info.DigitalNumber.Equals(digitalNumber))
                        {
                            broadcaststation.ServiceId = info.ServiceId;
                            broadcaststation.ServiceName = info.ServiceName;
                        }
                    }
                }
            }

            return broadcaststation;
        }

        // ジャンルコードへ変換
        protected override byte ConvertGenreNameToGenreCode(String genreName)
        {
            // The code is the position of genreName in GenreList counted from zero, later shifted
            // down by one, with 255 meaning "no genre".
            byte convertCode = 0;
            if (genreName != null)
            {
                // 今は通信の場合無しがないが 0... は通信のジャンルも入っているので1から始める
                foreach (String genreString in (DataContext as SearchProgramListViewModel).GenreList)
                {
                    // Worked example: a name at index 3 leaves convertCode at 3 and returns 2; a
                    // name at index 0 leaves 0, which becomes 255; a name not in the list leaves
                    // the list's length, minus one.
                    if (genreName.Equals(genreString))
                    {
                        break;
                    }
                    convertCode++;
                }

                //未選択の場合0は含まれないので、255を設定する
                if (convertCode == 0)
                {
                    convertCode = 255;
                }
            }
            else
            {
                convertCode = 255;
            }
            // ---0オフセットでジャンル数は通信ジャンル＋0でジャンル数+1,プログラム検索で1減らす---
            if (convertCode != 255)
            {
                // Shifts the list position to the code the program search expects, per the comment
                // above; 255 is kept as is.
                convertCode--;
            }

            return convertCode;
        }

        // サブジャンル名をジャンルコードへ変換  
        protected override byte ConvertSubgenreNameToSubgenreCode(String genreName)
        {
            // サブジャンルは指定中のジャンルに対して作られるので、ジャンル先に決定してからでないと上手く変換できない
            byte convertCode = 0;
            List<String> subGenre = null;

            // genreName is the genre combo's text and keys the subgenre list; the subgenre name
            // itself is read from cbSubGenre, so the genre must be selected first.
            bool isSuccess = (DataContext as SearchProgramListViewModel).SubGenreList.TryGetValue(genreName, out subGenre);
            if (isSuccess && subGenre != null)
            {
                // 入力しているサブジャンル名を取得
                String subgenreName = cbSubGenre.SelectedItem as String;
                if (subgenreName != null)
                {
                    // Counts entries until the selected subgenre; example: match at index 2 gives
                    // 2 and returns 1, match at index 0 gives 0 and returns 255.
                    foreach (String subGenreString in subGenre)
                    {
                        if (subgenreName.Equals(subGenreString))
                        {
                            break;
                        }
                        convertCode++;
                        // The count stops above 30: once it reaches 31 without a match it is reset
                        // to 0 and the result is 255.
                        if (convertCode > 30)
                        {
                            // 見つからない場合、 値を 0 にして抜ける
                            convertCode = 0;
                            break;
                        }
                    }
                }
            }
            //未選択の場合0は含まれないので、255を設定する
            if (convertCode == 0)
            {
                convertCode = 255;
            }
            else
            {
                convertCode--;
            }

            return convertCode;
        }

        // Facadeに渡すパラメータを作成(ProgramSearch版)
        private CommonSearchCondition GetSearchCondition()
        {
            // Builds the condition only from the current control values, so it can be called again
            // later and gives the same result while the controls are unchanged.
            CommonSearchCondition terms = new CommonSearchCondition();
            // フリーワード
            if (!txtFreeword.Text.Equals(String.Empty))
            {
                char[] charSeparators = new char[] { ' ', '　' };
                // Splits on both half-width and full-width spaces; String.Split without options
                // keeps empty entries, so repeated spaces produce empty keywords.
                string[] separateKeyword = txtFreeword.Text.Split(charSeparators);
                terms.KeyWords = separateKeyword.ToList();
            }

            String strConbobox = cbBroadCastType.SelectedItem as String;
            terms.Broadcasttype = this.ConvertStrirngToBroadcastType(strConbobox);
            strConbobox = cbServiceName.SelectedItem as String;
            terms.BroadcastStaionEx = this.ConvertServiceNameToBroadCastStation(strConbobox);
            strConbobox = cbGenre.SelectedItem as String;
            terms.Genre.GenreCode = this.ConvertGenreNameToGenreCode(strConbobox);
            byte subGenreCode = 0;
            // A subgenre is only converted when the subgenre combo has items and a genre was
            // chosen; otherwise 255 marks it unspecified.
            if ((cbSubGenre.ItemsSource == null) || (terms.Genre.GenreCode == 255))
            {
                subGenreCode = 255;
            }
            else
            {
                // strConbobox still holds the genre text here, which is the key
                // ConvertSubgenreNameToSubgenreCode needs for its subgenre list.
                subGenreCode = this.ConvertSubgenreNameToSubgenreCode(strConbobox);
            }
            terms.Genre.SubGenreCode = subGenreCode;
            strConbobox = cbFreeCA.SelectedItem as String;
            terms.IsFreeCAmode = this.ConvertStringToIsFreeCAMode(strConbobox);
            strConbobox = cbTimeZone.SelectedItem as String;
            terms.Timezone = this.ConvertStringToTimeZone(strConbobox);

            return terms;
        }

        // サービス名をコンボボックスへの変換
        protected override void ConvertServiceNameToCombobox(CustomComboBox cb, CommonSearchCondition.BroadCastStation broadcastStation)
        {
            // Reverse of ConvertServiceNameToBroadCastStation: picks the combo entry for a stored
            // station.
            if (cb == null)
            {
                return;
            }

            // 対象なしの場合は、親にすべてと指定されているので、そちらをセット
            String digitalNumberAndServicename = "すべて";

            // ServiceId 0 means no specific service, so "すべて" stays selected.
            if (broadcastStation.ServiceId != 0)
            {
                // 局名：サービス名で指定してある場合
                List<Ixtevik.DigitalTV.ChannelInfo> channelList = null;
                bool isExistServices = (DataContext as SearchProgramListViewModel).BroadcastServiceList.TryGetValue(CommonSearchCondition.BroadcastType.All, out channelList);
                if (isExistServices && channelList != null)
                {
                    foreach (Ixtevik.DigitalTV.ChannelInfo info in channelList)
                    {
                        if (info.ServiceId == broadcastStation.ServiceId)
                        {
                            // The service name must match as well as the ID; the display text is
                            // then rebuilt in the same number-plus-name form the combo uses.
                            if (info.ServiceName.Equals(broadcastStation.ServiceName))
                            {
                                digitalNumberAndServicename = this.CreateDigitalNumberAndServiceNameString(info);
                                break;
                            }
                        }
                    }
                }
            }
            // IndexOf gives -1 when the text is not in the list, and SelectedIndex -1 leaves the
            // combo with nothing selected.
            int index = cb.Items.IndexOf(digitalNumberAndServicename);
            cb.SelectedIndex = index;
        }

        // 検索条件をUI向けに変換し反映する
        protected override void SetSearchConditionUI(CommonSearchCondition condition)
        {
            // A null condition leaves every control as it is, for example on load when no previous
            // condition exists.
            if (condition == null)
            {
                return;
            }
            // Order follows the dependencies: broadcast type first so its selection handler
            // refills the service list before the service is chosen, and genre before subgenre.
            this.ConvertFreewordTextToTextBox(txtFreeword, condition.KeyWords);
            this.ConvertBroadcastTypeToCombobox(cbBroadCastType, condition.Broadcasttype);
            this.ConvertServiceNameToCombobox(cbServiceName, condition.BroadcastStaionEx);
            this.ConvertGenreToCombobox(cbGenre, cbSubGenre, condition.Genre);
            this.ConvertIsFreeCAModeToCombobox(cbFreeCA, condition.IsFreeCAmode);
            this.ConvertTimeZoneToCombobox(cbTimeZone, condition.Timezone);
        }

        // 検索条件コンボボックスをクリア
        protected override void ClearSearchConditionUI()
        {
            // Service name and subgenre are not reset directly; when the broadcast-type and genre
            // indexes change to 0, their SelectionChanged handlers refill those dependent combos.
            txtFreeword.Text = String.Empty;
            cbBroadCastType.SelectedIndex = 0;
            cbGenre.SelectedIndex = 0;
            cbTimeZone.SelectedIndex = 0;
            cbFreeCA.SelectedIndex = 0;
        }

        // 登録済み検索条件の一覧を作る
        protected override void CreateRegistedKeyList()
        {
            // Rebuilt from scratch on each call; the first entry is always the "no selection"
            // placeholder.
            List<ComboBoxItem> listComboboxItems = new List<ComboBoxItem>();

            ComboBoxItem noselectitem = new ComboBoxItem();
            noselectitem.Content = m_strNoSelectedSearchKey;
            noselectitem.Foreground = Brushes.Black;
            listComboboxItems.Add(noselectitem);

            // 登録済み検索条件の一覧を表示
            if ((DataContext as SearchProgramListViewModel).RegisteredSearchConditions != null)
            {
                foreach (String key in (DataContext as SearchProgramListViewModel).RegisteredSearchConditions.Values.Select(pair => pair.Key))
                {
                    // The entry stored under NotSelectedKey holds the last unnamed search; it is
                    // not listed, but it is used as the previous condition when none was passed
                    // in.
                    if (key == CommonSearchCondition.NotSelectedKey)
                    {
                        if (m_previousSearchCondition == null)
                        {
                            m_previousSearchCondition = (DataContext as SearchProgramListViewModel).GetRegisteredSearchCondition(key);
                        }
                        continue;
                    }
                    ComboBoxItem comboboxitem = new ComboBoxItem();
                    comboboxitem.Content = key;
                    if ((DataContext as SearchProgramListViewModel).CheckIsAutoReservationRegistered(key))
                    {
                        // Red marks keys that have an automatic reservation;
                        // cbRegistedSearchCondition_SelectionChanged checks this colour to show
                        // RegisterdLabel.
                        comboboxitem.Foreground = Brushes.Red; // 自動設定している場合は色変更
                    }
                    else
                    {
                        comboboxitem.Foreground = Brushes.Black;
                    }

                    listComboboxItems.Add(comboboxitem);
                }
            }

            // 登録済み検索条件側のコンボボックスにRegistされた一覧を設定
            cbRegistedSearchCondition.ItemsSource = listComboboxItems;
            // Selecting index 0 raises SelectionChanged when the index changes, which clears the
            // controls and takes a new snapshot.
            cbRegistedSearchCondition.SelectedIndex = 0;
        }

        // 検索ボタンイベント(ProgramSearch版)
        private void btnStartSearch_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed first, but the controls can still be read afterwards for the
            // key and the condition below.
            this.Close();
            // 選択している検索条件を取得する（次画面へ渡す為とタイトルの表示に使用）
            String selectedSearchKey = null;
            // A registered key is used only when one is selected and nothing was edited since it
            // was loaded; the stored unnamed search under NotSelectedKey is then deleted.
            if (m_isSelectedSearchKey && !IsUpdatedSearchCondition())
            {
                ComboBoxItem comboBoxItem = (ComboBoxItem)cbRegistedSearchCondition.SelectedItem;
                selectedSearchKey = (String)comboBoxItem.Content;
                (DataContext as SearchProgramListViewModel).DeleteRegisteredSearchCondition(CommonSearchCondition.NotSelectedKey);
            }

            // [無し]を指定している場合と、登録済み検索条件選択していても、条件が変えられている場合は登録せず、指定している条件検索を使う
            if (selectedSearchKey == null)
            {
                (DataContext as SearchProgramListViewModel).RegistSearchCondition(CommonSearchCondition.NotSelectedKey, GetSearchCondition());
            }

            // selectedSearchKey is null for an edited or unnamed search; in that case the same
            // condition was also stored under NotSelectedKey above.
            m_ownerControl.GetDetailSearchResult(GetSearchCondition(), selectedSearchKey);
        }

        // 取消ボタンイベント(5-1, 5-3, 5-4 共通)
        private void btnCancelSearch_Click(object sender, RoutedEventArgs e)
        {
            // 何もせず閉じる
            this.Close();
        }

        // 条件を登録ボタンイベント(ProgramSearch専用)
        private void btnRegistSearchCondition_Click(object sender, RoutedEventArgs e)
        {
            // Starts empty so that, if no registered-key combo exists, the name can match no
            // registered key and the name window opens.
            String conditionName = String.Empty;

            // 条件登録時に同じ名称が入力された場合は、確認ダイアログを表示して、確認後上書き
            if (cbRegistedSearchCondition != null)
            {
                ComboBoxItem item = cbRegistedSearchCondition.SelectedItem as ComboBoxItem;
                conditionName = item.Content as String;
            }
            // Overwriting in place only happens when the selected name is already registered;
            // otherwise the user is asked for a name in RegistSearchConditionKeyWindow.
            if ((conditionName != CommonSearchCondition.NotSelectedKey) && ((DataContext as SearchProgramListViewModel).RegisteredSearchConditions.Values.Any(pair => pair.Key == conditionName)))
            {
                // A cancelled confirmation leaves the stored condition unchanged.
                if (DialogManager.GetInstance().ShowOKCancelDialogForView(DialogManager.MSG09_06, DialogType.None, false) == false)
                {
                    return;
                }
                int result = (DataContext as SearchProgramListViewModel).RegistSearchCondition(conditionName, GetSearchCondition());
                if (PixResult.IsSuccess(result))
                {
                    // A key with an automatic reservation has its reservation refreshed so that it
                    // follows the overwritten condition.
                    if ((DataContext as SearchProgramListViewModel).CheckIsAutoReservationRegistered(conditionName))
                    {
                        // 検索条件を元に予約処理を行う。
                        (DataContext as SearchProgramListViewModel).UpdateAutoReservation(conditionName);
                    }

                    // Reselects the overwritten key, which reloads it into the controls and
                    // refreshes the snapshot and buttons.
                    AfterRegistSearchCondition(conditionName);
                }
                return;
            }

            // Modal name entry for the current condition; this window is passed so the dialog can
            // refer back to it.
            RegistSearchConditionKeyWindow registKeyWindow = new RegistSearchConditionKeyWindow(DataContext as SearchProgramListViewModel, this, GetSearchCondition());
            registKeyWindow.ShowDialog();
        }

        // 再登録ボタンイベント(ProgramSearch専用)
        private void btnReRegistSearchCondition_Click(object sender, RoutedEventArgs e)
        {
            // Always asks for a name, with no overwrite check here, so the current condition can
            // be saved under a new or existing key.
            RegistSearchConditionKeyWindow registKeyWindow = new RegistSearchConditionKeyWindow(DataContext as SearchProgramListViewModel, this, GetSearchCondition());
            registKeyWindow.ShowDialog();
        }

        // 登録解除ボタンクリックイベント(ProgramSearch専用)
        private void btnDeleteSearchCondition_Click(object sender, RoutedEventArgs e)
        {
            if (cbRegistedSearchCondition == null)
            {
                return;
            }
            ComboBoxItem registedSelectedItem = cbRegistedSearchCondition.SelectedItem as ComboBoxItem;

            if (registedSelectedItem == null)
            {
                return;
            }

            string selectedSearchKey = (String)registedSelectedItem.Content;
            // The placeholder entry is not a stored condition, so there is nothing to delete.
            if ((selectedSearchKey == null) || (selectedSearchKey.Equals(m_strNoSelectedSearchKey)))
            {
                return;
            }

            // The user must confirm before anything is deleted.
            if (DialogManager.GetInstance().ShowOKCancelDialogForView(DialogManager.MSG10_11, DialogType.None, false) == false)
            {
                return;
            }

            // 対象キーを削除し、再度ドロップボックスを作成
            int result = (DataContext as SearchProgramListViewModel).DeleteRegisteredSearchCondition(selectedSearchKey);
            if (PixResult.IsSuccess(result))
            {
                // Only after a successful delete is the combo reset to the placeholder and the
                // controls cleared.
                cbRegistedSearchCondition.SelectedIndex = 0;
                ClearSearchConditionUI();
            }
        }

        // 以下、共通処理

        // ウィンドウがロードされた際に呼ばれる
        private void BaseSearchConditionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Dragging anywhere on the window with the left mouse button moves it.
            this.MouseLeftButtonDown += delegate
            {
                this.DragMove();
            };

            // WndProc フック登録
            this.AddHookWindowMessage();

            // KeyDown等のイベントハンドラ追加
            this.InitAddHandler();
            // コンボボックスの一覧を作る
            BaseViewer viewer = (Application.Current as App).CurrentViewer;
            // The window gets a fixed size only for the mouse viewer; other viewers keep the XAML
            // size.
            if ((viewer != null) && viewer.ViewerType.Equals(App.ViewerType.MouseViewer))
            {
                this.Height = 394.5;
                this.Width = 756;
            }

            // 放送種別
            cbBroadCastType.ItemsSource = ConvertBroadcastTypeToString((DataContext as SearchProgramListViewModel).BroadcastingSearchList);
            // 無料/有料
            cbFreeCA.ItemsSource = ConvertIsFreeCAModeToString((DataContext as SearchProgramListViewModel).IsFreeCAModeList);
            // 時間帯
            cbTimeZone.ItemsSource = ConvertTimeZoneToString((DataContext as SearchProgramListViewModel).TimeZoneList);

            // Initial keyboard focus goes to the broadcast-type combo when BS is supported,
            // otherwise to the service combo, so shortcut keys start from there.
            if ((DataContext as SearchProgramListViewModel).ProgramListViewModel.SubWindowViewModel.MainWindowViewModel.IsSupportBS)
            {
                // ShortCut用
                cbBroadCastType.Focus();
                Keyboard.Focus(cbBroadCastType);
            }
            else
            {
                // ShortCut用
                cbServiceName.Focus();
                Keyboard.Focus(cbServiceName);
            }
            // コンボボックスの一覧を作る
            this.CreateRegistedKeyList();

            // 現在指定している検索条件を取得
            this.CaptureSettingValues();

            // When the window opens for a registered key, that key is reselected.
            if (m_previousSearchKey != null)
            {
                ComboBoxItem registedComboBoxItem = null;
                foreach (ComboBoxItem comboBoxItem in cbRegistedSearchCondition.Items)
                {
                    if (m_previousSearchKey.Equals((String)comboBoxItem.Content))
                    {
                        registedComboBoxItem = comboBoxItem;
                        break;
                    }
                }

                if (registedComboBoxItem != null)
                {
                    int index = cbRegistedSearchCondition.Items.IndexOf(registedComboBoxItem);
                    if (index != -1)
                    {
                        // This selection raises SelectionChanged, which loads the key's condition,
                        // snapshots it and updates the buttons, so the rest of this method is
                        // skipped.
                        cbRegistedSearchCondition.SelectedIndex = index;
                        return;
                    }
                }
            }

            // 追加した際(以前の条件で詳細条件検索開く場合)は、自動で条件ウィンド内も反映する必要あり
            this.SetSearchConditionUI(m_previousSearchCondition);

            UpdateIsVisibleButton();
        }

        // 検索条件を登録または再登録にFBした際に呼び出される
        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the registered conditions rebuild the key list; other properties are
            // ignored.
            if ("RegisteredSearchConditions".Equals(e.PropertyName))
            {
                // コンボボックスの一覧を作る
                CreateRegistedKeyList();
            }
        }

        // 条件を登録と条件を再登録ボタン表示可能設定
        private void UpdateIsVisibleButton()
        {
            // Register shows for any edit; re-register only for an edited registered key; delete
            // only for an unedited registered key. Example: a registered key loaded and untouched
            // shows just delete.
            IsVisibleRegistButton = IsUpdatedSearchCondition();
            // 登録済みが選択されていた場合は、登録再登録ボタン表示可能へ設定
            IsVisibleReRegistButton = m_isSelectedSearchKey && IsUpdatedSearchCondition();
            // 登録済みが選択されていた場合は、登録解除ボタン表示可能へ設定
            IsVisibleDeleteSearchKeyButton = m_isSelectedSearchKey && !IsUpdatedSearchCondition();
        }

        private void CustomComboBox_CheckForUpdate(object sender, RoutedEventArgs e)
        {
            // Recomputes which register, re-register and delete buttons show.
            UpdateIsVisibleButton();
        }

        // テキストボックス更新イベント
        private void txtFreeword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing in the free-word box counts as an edit in the same way a combo change does.
            UpdateIsVisibleButton();
        }

        // ウィンドウが閉じた時に呼ばれる
        private void BaseSearchConditionWindow_Closed(object sender, EventArgs e)
        {
            // Window参照をクリアする
            SearchConditionWindowManager.GetInstance().ClearProgramSearchWindow();
        }

        // 放送種別コンボボックス変更
        private void cbBroadCastType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cbBroadCastType.SelectedIndex;
            List<Ixtevik.DigitalTV.ChannelInfo> channelList = null;

            // Only the four known entries are mapped; -1, for example while the items are being
            // replaced, is ignored.
            if ((index < 0) || (index > 3))
            {
                return;
            }

            CommonSearchCondition.BroadcastType broadcastType = CommonSearchCondition.BroadcastType.All;
            // The mapping depends on the item order in BroadcastingSearchList: All, TR, BS, CS at
            // indexes 0 to 3.
            switch (index)
            {
                case 0: broadcastType = CommonSearchCondition.BroadcastType.All; break;
                case 1: broadcastType = CommonSearchCondition.BroadcastType.TR; break;
                case 2: broadcastType = CommonSearchCondition.BroadcastType.BS; break;
                case 3: broadcastType = CommonSearchCondition.BroadcastType.CS; break;
            }

            bool isGetBroadcastListSucceed = false;
            if ((DataContext as SearchProgramListViewModel).BroadcastServiceList.ContainsKey(broadcastType))
            {
                isGetBroadcastListSucceed = (DataContext as SearchProgramListViewModel).BroadcastServiceList.TryGetValue(broadcastType, out channelList);
            }
            if (isGetBroadcastListSucceed && (channelList != null) && (cbServiceName != null))
            {
                // The true argument is passed to the base helper that builds the service entries
                // from the channel list.
                List<String> strListData = CreateServiceNameListforComboboxItems(channelList, true);
                if (strListData.Count > 0)
                {
                    // A new list replaces the service items and its first entry is selected.
                    cbServiceName.ItemsSource = strListData;
                    cbServiceName.SelectedIndex = 0;
                }
                else
                {
                    //対象なしのコンボボックスは選択不可能
                    cbServiceName.IsEnabled = false;
                }
            }
        }

        // ジャンル選択の変更イベント
        private void cbGenre_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 変更したジャンルに対応するサブジャンル選択肢を取得
            String strGenreString = (sender as ComboBox).SelectedItem as String;
            List<String> subGenreStringList = null;
            if (strGenreString == null)
            {
                return;
            }

            bool isGetSubgenreListSucceed = false;
            if ((DataContext as SearchProgramListViewModel).SubGenreList.ContainsKey(strGenreString))
            {
                isGetSubgenreListSucceed = (DataContext as SearchProgramListViewModel).SubGenreList.TryGetValue(strGenreString, out subGenreStringList);
                if (isGetSubgenreListSucceed && (subGenreStringList != null) && (cbSubGenre != null))
                {
                    // リストデータが存在する場合のみ、選択肢へ反映
                    if (subGenreStringList.Count > 0)
                    {
                        subGenreStringList = RemoveEmptyStringForList(subGenreStringList);
                        cbSubGenre.ItemsSource = subGenreStringList;
                        cbSubGenre.SelectedIndex = 0;
                        cbSubGenre.IsEnabled = true;
                    }
                    else
                    {
                        // A genre without subgenres disables the subgenre combo and clears its
                        // selection.
                        cbSubGenre.IsEnabled = false;
                        cbSubGenre.SelectedIndex = -1;
                    }
                }
            }
            else
            {
                // A genre with no entry in SubGenreList is treated like one without subgenres.
                if (cbSubGenre != null)
                {
                    cbSubGenre.IsEnabled = false;
                    cbSubGenre.SelectedIndex = -1;
                }
            }
        }

        // ジャンルが格納されているコンボボックスがロードされた時に実行される。
        private void cbSubGenre_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the subgenre items for the genre already selected when the subgenre combo
            // loads.
            if (cbGenre == null)
            {
                return;
            }

            String strGenreString = cbGenre.SelectedItem as String;
            List<String> subGenreStringList = new List<String>();

            if (strGenreString == null)
            {
                return;
            }

            bool isGetSubgenreListSucceed = (DataContext as SearchProgramListViewModel).SubGenreList.TryGetValue(strGenreString, out subGenreStringList);
            if (isGetSubgenreListSucceed && (subGenreStringList != null) && (cbSubGenre != null))
            {
                subGenreStringList = RemoveEmptyStringForList(subGenreStringList);
                // Unlike the genre handler, no subgenre is selected here, so the first selection
                // is left to SetSearchConditionUI or to the user.
                cbSubGenre.ItemsSource = subGenreStringList;
                cbSubGenre.IsEnabled = true;

                // ジャンルは局毎のサブジャンルを切り替えるため、変更時に情報を反映する
            }
            else
            {
                // If the genre has no subgenre list, the subgenre combo is disabled and its
                // selection is cleared.
                cbSubGenre.SelectedIndex = -1;
                cbSubGenre.IsEnabled = false;
            }
        }

        // 条件選択コンボボックス変更(ProgramSearch専用)
        private void cbRegistedSearchCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem registedSelectedItem = (ComboBoxItem)(sender as ComboBox).SelectedItem;
            if (registedSelectedItem == null)
            {
                return;
            }
            // The label starts hidden and is shown only for a red (automatic reservation) key
            // below.
            this.RegisterdLabel.Visibility = System.Windows.Visibility.Hidden;
            String selectedSearchKey = (String)registedSelectedItem.Content;
            if ((selectedSearchKey == null) || selectedSearchKey.Equals(m_strNoSelectedSearchKey))
            {
                // The placeholder clears the controls and marks that no registered key is
                // selected, which hides re-register and delete.
                m_isSelectedSearchKey = false;
                this.ClearSearchConditionUI();
            }
            else
            {
                CommonSearchCondition registedCondition = null;
                // A key with no stored condition leaves the controls and m_isSelectedSearchKey as
                // they were.
                if (((registedCondition = (DataContext as SearchProgramListViewModel).GetRegisteredSearchCondition(selectedSearchKey)) != null) && (registedCondition != null))
                {
                    m_isSelectedSearchKey = true;
                    this.SetSearchConditionUI(registedCondition);
                    if (registedSelectedItem.Foreground.Equals(Brushes.Red))
                    {
                        this.RegisterdLabel.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            // The new snapshot makes the loaded condition count as unchanged until the user edits
            // a control.
            this.CaptureSettingValues();
            this.UpdateIsVisibleButton();
        }


        private void txtFreeword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Turns the IME off when the free-word box loses focus, so other controls do not
            // receive input through the IME.
            InputMethod.Current.ImeState = InputMethodState.Off;
        }
    }
}
