/*
 * Collects the detailed search conditions for the recorded-program list and hands them to the
 * owning RemoconContentsList. The conditions are free words, broadcast type, station, genre and
 * subgenre, time zone, weekday, watch state, protection and record result. On load it fills the
 * combo boxes from the SearchContentsListViewModel, builds the registered-key list, and snapshots
 * the control values with CaptureSettingValues. It then either selects the last used key or
 * restores the last condition. The snapshot lives in the IsUpdatedSearchCondition delegate, which
 * UpdateIsVisibleButton consults after each edit to decide which of the register, re-register and
 * delete buttons show. GetSearchCondition turns the current selections back into a
 * CommonSearchCondition for searching or storing under a key, and SetSearchConditionUI does the
 * reverse.
 */
namespace Ixtevik.DTV_X.View.SearchConditionWindow
{
    using Ixtevik.DigitalTV;
    using Ixtevik.DTV_X.Model;
    using Ixtevik.DTV_X.View.RemoconWindow.ContentsList;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// RecordListSearchConditionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RecordListSearchConditionWindow : BaseSearchConditionWindow
    {
        // RemoconContentsListクラス
        private RemoconContentsList m_ownerControl;

        #region Constructor

        /// <summary>
        /// 新しい RecordListSearchConditionWindow インスタンスを初期化します。
        /// </summary>
        /// <param name="viewModel">検索のViewModel</param>
        /// <param name="control">ダイジェストのリスト</param>
        /// <param name="previousSearchCondition">前回検索の条件</param>
        /// <param name="registKey">検索キー</param>
        public RecordListSearchConditionWindow(ViewModel.SearchContentsListViewModel viewModel, RemoconContentsList control, ViewModel.CommonSearchCondition previousSearchCondition, string registKey)
        {
            // Every handler below reads the view model by casting DataContext to
            // SearchContentsListViewModel, so it is assigned before anything else.
            this.DataContext = viewModel;
            m_ownerControl = control;
            m_previousSearchCondition = previousSearchCondition;
            m_previousSearchKey = registKey;
            // The subscription lets viewModel_PropertyChanged rebuild the key combo box whenever
            // the view model reports a change to the registered conditions.
            viewModel.PropertyChanged += viewModel_PropertyChanged;
            // Until CaptureSettingValues installs the real comparison on load, this stub reports
            // no change. If UpdateIsVisibleButton runs earlier, for example from a text-changed
            // event, the register and re-register buttons stay hidden and the delegate is not
            // null.
            this.IsUpdatedSearchCondition = () => { return false; };
            InitializeComponent();
            this.Title = (System.Windows.Application.Current as App).AppName;
        }

        #endregion Constructor

        /// <summary>
        /// 検索条件登録後、ウインドウ表示変更処理
        /// </summary>
        /// <param name="searchKey">検索キー</param>
        public void AfterRegistSearchCondition(string searchKey)
        {
            // 登録検索キーコンボボックスに値があるか
            if (this.cbRegistedSearchCondition != null && this.cbRegistedSearchCondition.Items.Contains(searchKey) == true)
            {
                // 値の場所取得
                int index = this.cbRegistedSearchCondition.Items.IndexOf(searchKey);
                // 選択してる場所に移動
                this.cbRegistedSearchCondition.SelectedIndex = index;
            }
        }

        /// <summary>
        /// 詳細検索実行　ウインドウを閉じずに検索する
        /// </summary>
        /// <param name="searchKey">検索キー</param>
        public void SilentSearch(string searchKey)
        {
            // The key list is rebuilt and the window closed before the owner searches. The owner
            // receives m_previousSearchCondition, the condition passed in at construction or
            // seeded by CreateRegistedKeyList, together with searchKey; it does not get the values
            // now in the controls.
            this.CreateRegistedKeyList();
            this.Close();
            m_ownerControl.GetDetailSearchResult(m_previousSearchCondition, searchKey);
        }

        /// <summary>
        /// BaseSearchConditionWindow_Initializedです。
        /// </summary>
        private void BaseSearchConditionWindow_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// BaseSearchConditionWindow_Loadedです。
        /// </summary>
        private void BaseSearchConditionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A left-button press that reaches the window itself starts a window drag.
            this.MouseLeftButtonDown += delegate (object param0, MouseButtonEventArgs param1)
            {
                DragMove();
            };
            // Uiで直接やると親Winにも影響してしまうので
            this.AddHookWindowMessage();
            this.InitAddHandler();
            var viewer = (System.Windows.Application.Current as App).CurrentViewer;
            if (viewer != null && viewer.ViewerType.Equals(App.ViewerType.MouseViewer))
            {
                // The mouse viewer gets a fixed 756 by 402 window; other viewer types and a null
                // viewer keep the size set in XAML.
                this.Height = 402;
                this.Width = 756;
            }
            // The Windows 8-or-later layout moves both the third parameter block (-19 instead of
            // -23) and the protection box (64 instead of 60) 4 pixels to the right. A null viewer
            // takes the else layout.
            if (viewer != null && viewer.IsHigherWin8())
            {
                this.ParamThirdBlock.Margin = new Thickness(-19, 15, 0, 15);
                this.ParamProtection.Margin = new Thickness(64, 0, 0, 0);
            }
            else
            {
                this.ParamThirdBlock.Margin = new Thickness(-23, 15, 0, 15);
                this.ParamProtection.Margin = new Thickness(60, 0, 0, 0);
            }
            // comboboxの要素を追加
            this.cbBroadCastType.ItemsSource = ConvertBroadcastTypeToString((this.DataContext as ViewModel.SearchContentsListViewModel).BroadcastingSearchList);
            // These lists hold display strings converted from the view model's lists.
            // GetSearchCondition maps the selected string back with the matching ConvertStringTo…
            // helper, so each list and its reverse converter must agree.
            this.cbTimeZone.ItemsSource = ConvertTimeZoneToString((this.DataContext as ViewModel.SearchContentsListViewModel).TimeZoneList);
            this.cbWeekDay.ItemsSource = ConvertWeekDayToString((this.DataContext as ViewModel.SearchContentsListViewModel).WeekDayList);
            this.cbWatchState.ItemsSource = ConvertWatchingTypeToString((this.DataContext as ViewModel.SearchContentsListViewModel).WatchingTypeList);
            this.cbProtection.ItemsSource = ConvertProtectedTypeToString((this.DataContext as ViewModel.SearchContentsListViewModel).ProtectedTypeList);
            this.cbRecResult.ItemsSource = ConvertRecResultTypeToString((this.DataContext as ViewModel.SearchContentsListViewModel).RecResultTypeList);

            // BS非対応の場合は、放送局にフォーカスを当てる
            if ((this.DataContext as ViewModel.SearchContentsListViewModel).ContentsListViewModel.SubWindowViewModel.MainWindowViewModel.IsSupportBS == false)
            {
                // Without BS support the station box gets the first focus. Focus and
                // Keyboard.Focus are both called so that logical and keyboard focus land on the
                // same box.
                this.cbServiceName.Focus();
                Keyboard.Focus(this.cbServiceName);
            }
            else
            {
                // With BS support the broadcast-type box is focused first instead.
                this.cbBroadCastType.Focus();
                Keyboard.Focus(this.cbBroadCastType);
            }

            // SearchKeyコンボボックスを作成
            this.CreateRegistedKeyList();
            // 変更確認用の初期資材
            this.CaptureSettingValues();
            // 最後に検索したキーがあった場合
            if (m_previousSearchKey != null)
            {
                // Selecting the key raises cbRegistedSearchCondition_SelectionChanged, which loads
                // that key's condition, recaptures the snapshot and updates the buttons. That is
                // why the method returns here without restoring m_previousSearchCondition.
                int index = this.cbRegistedSearchCondition.Items.IndexOf(m_previousSearchKey);
                // キーがあるか
                if (index != -1)
                {
                    this.cbRegistedSearchCondition.SelectedIndex = index;
                    return;
                }
            }
            // Reached when there is no last key or it is no longer registered. The snapshot was
            // taken just before this restore, so each restored value that differs from the
            // captured one counts as a change. For example, a restored free word "news" makes
            // IsUpdatedSearchCondition true and shows the register button. A null condition leaves
            // the controls as they are.
            this.SetSearchConditionUI(m_previousSearchCondition);
            this.UpdateIsVisibleButton();
        }

        /// <summary>
        /// BaseSearchConditionWindow_Closedです。
        /// </summary>
        private void BaseSearchConditionWindow_Closed(object sender, EventArgs e)
        {
            // Runs on every close, including those from SilentSearch and from the search and
            // cancel buttons, which all call Close.
            SearchConditionWindowManager.GetInstance().ClearRecordSearchWindow();
        }

        /// <summary>
        /// 登録検索条件が変更された場合、検索キーリストを作り直す
        /// </summary>
        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is compared as a literal string, so it must stay equal to the view
            // model's property name or the key list stops being rebuilt.
            if (e.PropertyName == "RegisteredSearchConditions")
            {
                this.CreateRegistedKeyList();
            }
        }

        /// <summary>
        /// 検索条件を作成
        /// </summary>
        /// <returns>検索条件</returns>
        private ViewModel.CommonSearchCondition GetSearchCondition()
        {
            // Builds a new condition from the current control values on each call. btnStartSearch
            // calls it twice and so gets two separate objects built from the same values.
            ViewModel.CommonSearchCondition searchCondition = new ViewModel.CommonSearchCondition();

            // キーワード
            if ((this.txtFreeword as TextBox).Text.Equals(string.Empty) == false)
            {
                // Splits on both the ASCII space and the full-width space, keeping empty entries.
                // "drama  news" with two spaces therefore yields three keywords, the middle one
                // empty. When the box is empty, KeyWords keeps whatever CommonSearchCondition's
                // constructor set.
                string[] _keywords = (this.txtFreeword as TextBox).Text.Split(' ', '　');
                searchCondition.KeyWords = _keywords.ToList();
            }

            // 放送の種類
            string targetStr = this.cbBroadCastType.SelectedItem as string;
            // Each selected string is mapped back by the base-class converter that pairs with the
            // list set on load.
            searchCondition.Broadcasttype = ConvertStrirngToBroadcastType(targetStr);

            // 放送局
            var item = this.cbServiceName.SelectedItem as ComboBoxItem;
            // The station comes from the selected ComboBoxItem's text and Tag. The cast requires
            // Tag to be a boxed ushort: the 'すべて' and separator items get 65535, and station items
            // get info.ServiceId.
            searchCondition.BroadcastStaionEx = ConvertServiceNameToBroadCastStation((string)item.Content, (ushort)item.Tag);

            // ジャンル検索
            targetStr = this.cbGenre.SelectedItem as string;
            // A genre code of 255 stands for every genre; see ConvertGenreNameToGenreCode.
            searchCondition.Genre.GenreCode = ConvertGenreNameToGenreCode(targetStr);

            // Subgenre becomes 255 (all) when the subgenre box has never had a list or the genre
            // itself is 'all'.
            byte subGenreCode = 0;
            // subGenreがグレーアウトしてるか　もしくは中分類が全ての場合
            if ((this.cbSubGenre.ItemsSource == null) || (searchCondition.Genre.GenreCode == 255))
            {
                // 中分類をALLにする
                subGenreCode = 255;
            }
            else
            {
                // targetStr still holds the genre name here. The converter uses it to find the
                // subgenre list and reads the subgenre selection from cbSubGenre itself.
                subGenreCode = ConvertSubgenreNameToSubgenreCode(targetStr);
            }
            searchCondition.Genre.SubGenreCode = subGenreCode;

            // 時間帯
            targetStr = this.cbTimeZone.SelectedItem as string;
            searchCondition.Timezone = ConvertStringToTimeZone(targetStr);

            // 曜日
            targetStr = this.cbWeekDay.SelectedItem as string;
            searchCondition.Weekday = ConvertStringToWeekDay(targetStr);

            // 視聴状態
            targetStr = this.cbWatchState.SelectedItem as string;
            searchCondition.IsWatchingtype = ConvertStringToWatchingType(targetStr);

            // プロテクト
            targetStr = this.cbProtection.SelectedItem as string;
            searchCondition.IsProtectedtype = ConvertStringToProtectedType(targetStr);

            // 録画結果
            targetStr = this.cbRecResult.SelectedItem as string;
            searchCondition.RecordResulttype = ConvertStringToRecordResultType(targetStr);

            return searchCondition;
        }

        /// <summary>
        /// ボタンの表示を確認しボタンの表示を更新する。
        /// </summary>
        private void UpdateIsVisibleButton()
        {
            // A changed condition shows Register, a selected key with changes shows Re-register,
            // and a selected key without changes shows Delete. With no key selected and no edits,
            // none of the three shows.
            this.IsVisibleRegistButton = (IsUpdatedSearchCondition() == true);
            this.IsVisibleReRegistButton = ((this.m_isSelectedSearchKey == true) && (IsUpdatedSearchCondition() == true));
            this.IsVisibleDeleteSearchKeyButton = ((this.m_isSelectedSearchKey == true) && (IsUpdatedSearchCondition() == false));
        }

        /// <summary>
        /// サービス名作成
        /// </summary>
        /// <param name="serviceName">サービス名</param>
        /// <returns>ComboboxItem</returns>
        private ComboBoxItem CreateComoboboxItemforServiceNameList(string serviceName)
        {
            // The separator line is added disabled so it cannot be selected; every other name
            // stays enabled.
            return new ComboBoxItem { Content = serviceName, IsEnabled = !(serviceName.Equals("-------------------------")) };
        }

        /// <summary>
        /// サービス名作成
        /// </summary>
        /// <param name="info">チャンネル情報</param>
        /// <returns>ComboboxItem</returns>
        private ComboBoxItem CreateComboboxItemforServiceList(ChannelInfo info)
        {
            // A null channel yields null instead of an item.
            if (info == null)
            {
                return null;
            }

            var item = new ComboBoxItem();
            // The text uses the base class's combined digital-number-and-name format, which
            // ConvertServiceNameToBroadCastStation later splits apart again.
            string name = this.CreateDigitalNumberAndServiceNameString(info);
            item.Content = name;
            item.IsEnabled = !(name.Equals("-------------------------"));

            // 「すべて」か「-------------------------」である場合、　serviceIdはありえないので65535を入れておく。
            if (name.Equals("-------------------------") || name.Equals("すべて"))
            {
                item.Tag = (ushort)65535;
            }
            else
            {
                // Real stations carry their service id in Tag, and GetSearchCondition passes it on
                // for matching.
                item.Tag = info.ServiceId;
            }
            return item;
        }

        /// <summary>
        /// ServiceNameListからサービス名取得
        /// </summary>
        /// <param name="serviceName">サービス名</param>
        /// <returns>ComboboxItem</returns>
        private ComboBoxItem GetComboboxItemFormServiceNameList(string serviceName)
        {
            // When no item has the given text, this fresh item, which is not in the combo box, is
            // returned. IndexOf on it then gives -1, and ConvertServiceNameToCombobox clears the
            // station selection.
            var returnItem = new ComboBoxItem();
            if ((this.cbServiceName != null) && (this.cbServiceName.HasItems == true))
            {
                string _serviceName;
                foreach (ComboBoxItem item in this.cbServiceName.Items)
                {
                    // Items here are built with string Content by the two helpers above.
                    _serviceName = item.Content as string;
                    if (_serviceName.Equals(serviceName))
                    {
                        returnItem = item;
                        break;
                    }
                }
            }

            return returnItem;
        }

        /// <summary>
        /// 詳細検索のコンボボックスに変更があった場合、発動
        /// </summary>
        private void CustomComboBox_CheckForUpdate(object sender, RoutedEventArgs e)
        {
            // Each combo-box change re-evaluates button visibility against the snapshot.
            this.UpdateIsVisibleButton();
        }

        // 登録検索キー
        private void cbRegistedSearchCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            var searchKey = (string)comboBox.SelectedItem;
            // The placeholder entry, or no selection at all, means no key: the flag is cleared and
            // the conditions are reset.
            if (searchKey == null || searchKey.Equals(m_strNoSelectedSearchKey))
            {
                this.m_isSelectedSearchKey = false;
                this.ClearSearchConditionUI();
            }
            else
            {
                ViewModel.CommonSearchCondition cond = null;
                // If the key is no longer registered, neither the flag nor the controls change.
                if ((cond = (this.DataContext as ViewModel.SearchContentsListViewModel).GetRegisteredSearchCondition(searchKey)) != null && cond != null)
                {
                    this.m_isSelectedSearchKey = true;
                    this.SetSearchConditionUI(cond);
                }
            }
            // Recapturing after loading makes the just-loaded condition the baseline. Right after
            // a key is picked, IsUpdatedSearchCondition is false and only Delete shows until
            // something is edited.
            this.CaptureSettingValues();
            this.UpdateIsVisibleButton();
        }

        #region comboboxの選択された後のイベント

        // 放送の種類
        private void cbBroadCastTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selIndex = this.cbBroadCastType.SelectedIndex;
            if (selIndex < 0 && selIndex > 3)
            {
                return;
            }

            // Indexes 0 to 3 map to All, BS, CS and TR in that order, so the broadcast-type list
            // must follow the same order. Any other index, including -1 when nothing is selected,
            // falls back to All; index 2, for example, selects CS.
            ViewModel.CommonSearchCondition.BroadcastType selectedBroadcastType = ViewModel.CommonSearchCondition.BroadcastType.All;
            switch (selIndex)
            {
                case 0: selectedBroadcastType = ViewModel.CommonSearchCondition.BroadcastType.All; break;
                case 1: selectedBroadcastType = ViewModel.CommonSearchCondition.BroadcastType.BS; break;
                case 2: selectedBroadcastType = ViewModel.CommonSearchCondition.BroadcastType.CS; break;
                case 3: selectedBroadcastType = ViewModel.CommonSearchCondition.BroadcastType.TR; break;
                default: break;
            }

            // TryGetValue(out value) の value が null の可能性があることを示す
            List<ChannelInfo> activeServiceList = null;
            List<ChannelInfo> inActiveServiceList = null;

            bool isActiveOk = false;
            bool isInActiveOk = false;
            // Both dictionaries are keyed by broadcast type. One holds the services listed first,
            // the other those listed after the separator.
            isActiveOk = (this.DataContext as ViewModel.SearchContentsListViewModel).BroadcastServiceList.TryGetValue(selectedBroadcastType, out activeServiceList);
            isInActiveOk = (this.DataContext as ViewModel.SearchContentsListViewModel).BroadcastServiceList_InActive.TryGetValue(selectedBroadcastType, out inActiveServiceList);

            // The station list is rebuilt only when the first dictionary has a list for the type;
            // otherwise the previous items and selection stay.
            if (isActiveOk && activeServiceList != null && this.cbServiceName != null)
            {
                // itemsソースを作る前にクリアする
                if (this.cbServiceName.HasItems == true)
                {
                    // Items are added directly rather than through ItemsSource, so they must be
                    // cleared first or stations of the previous broadcast type would remain.
                    this.cbServiceName.Items.Clear();
                }

                // まず先頭に「すべて」を設定します
                ComboBoxItem allItem = this.CreateComoboboxItemforServiceNameList("すべて");
                // 'すべて' always comes first and carries 65535 in Tag.
                allItem.Tag = (ushort)65535;
                this.cbServiceName.Items.Add(allItem);

                foreach (ChannelInfo info in activeServiceList)
                {
                    ComboBoxItem serviceNameItem = this.CreateComboboxItemforServiceList(info);
                    this.cbServiceName.Items.Add(serviceNameItem);
                }

                // The disabled separator and the second group of services are appended only when
                // that list has entries.
                if (isInActiveOk && inActiveServiceList != null && inActiveServiceList.Count > 0)
                {
                    // 区切り文字
                    ComboBoxItem separatorItem = this.CreateComoboboxItemforServiceNameList("-------------------------");
                    separatorItem.Tag = (ushort)65535;
                    this.cbServiceName.Items.Add(separatorItem);

                    foreach (ChannelInfo info in inActiveServiceList)
                    {
                        ComboBoxItem serviceNameItem = this.CreateComboboxItemforServiceList(info);
                        this.cbServiceName.Items.Add(serviceNameItem);
                    }
                }

                if (this.cbServiceName.Items.Count < 1)
                {
                    this.cbServiceName.IsEnabled = false;
                    return;
                }

                // まず先頭の「すべて」を表示します
                this.cbServiceName.SelectedIndex = 0;
            }
        }

        // ジャンル
        private void cbGenre_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var targetStr = (sender as ComboBox).SelectedItem as string;
            List<string> subGenreList = null;
            if (targetStr == null)
            {
                return;
            }

            bool isok = false;
            // The subgenre lists are keyed by the genre's display text.
            if ((this.DataContext as ViewModel.SearchContentsListViewModel).SubGenreList.ContainsKey(targetStr))
            {
                isok = (this.DataContext as ViewModel.SearchContentsListViewModel).SubGenreList.TryGetValue(targetStr, out subGenreList);

                if (isok && subGenreList != null && this.cbSubGenre != null)
                {
                    if (subGenreList.Count > 0)
                    {
                        // A non-empty list is shown after RemoveEmptyStringForList, and its first
                        // entry is selected.
                        subGenreList = RemoveEmptyStringForList(subGenreList);
                        this.cbSubGenre.ItemsSource = subGenreList;
                        this.cbSubGenre.SelectedIndex = 0;
                        this.cbSubGenre.IsEnabled = true;
                    }
                    else
                    {
                        // An empty list disables the subgenre box with no selection but keeps its
                        // old ItemsSource. ConvertSubgenreNameToSubgenreCode then returns 255
                        // because nothing is selected.
                        this.cbSubGenre.IsEnabled = false;
                        this.cbSubGenre.SelectedIndex = -1;
                    }
                }
            }
            else
            {
                if (this.cbSubGenre != null)
                {
                    this.cbSubGenre.IsEnabled = false;
                    // The same happens for a genre that has no subgenre entry at all.
                    this.cbSubGenre.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Fills the subgenre items from the genre selected when the subgenre box loads. Unlike
        /// cbGenre_SelectionChanged, on success it leaves the current subgenre selection alone and
        /// enables the box even for an empty list.
        /// </summary>
        private void cbSubGenre_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.cbGenre == null)
            {
                return;
            }

            var targetStr = this.cbGenre.SelectedItem as string;
            // This empty list is replaced by TryGetValue's output before it is used.
            List<string> subGenreList = new List<string>();
            if (targetStr == null)
            {
                return;
            }

            bool isok = false;
            if ((this.DataContext as ViewModel.SearchContentsListViewModel).SubGenreList.ContainsKey(targetStr))
            {
                isok = (this.DataContext as ViewModel.SearchContentsListViewModel).SubGenreList.TryGetValue(targetStr, out subGenreList);

                if (isok && subGenreList != null && this.cbSubGenre != null)
                {
                    subGenreList = RemoveEmptyStringForList(subGenreList);
                    this.cbSubGenre.ItemsSource = subGenreList;
                    this.cbSubGenre.IsEnabled = true;
                }
                else
                {
                    this.cbSubGenre.SelectedIndex = -1;
                    this.cbSubGenre.IsEnabled = false;
                }
            }
            else
            {
                // A genre with no subgenre entry leaves the box disabled with no selection.
                this.cbSubGenre.SelectedIndex = -1;
                this.cbSubGenre.IsEnabled = false;
            }
        }
        private void CustomComboBox_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region その他のイベント

        // 自由語句
        private void txtFreeword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Editing the free word re-evaluates button visibility on each change of the text.
            this.UpdateIsVisibleButton();
        }

        #endregion

        #region ボタンのイベント

        // 取りやめ
        private void btnCancelSearch_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the window; nothing is registered or passed to the owner.
            this.Close();
        }

        // 検索キーの登録
        private void btnRegistSearchCondition_Click(object sender, RoutedEventArgs e)
        {
            string searchKey = string.Empty;
            if ((this.cbRegistedSearchCondition as ComboBox) != null)
            {
                searchKey = this.cbRegistedSearchCondition.SelectedItem as string;
            }

            // RegisteredSearchConditions.Values holds key/value pairs, so the test compares each
            // pair's Key. A selected key that is already registered, and is not the temporary
            // NotSelectedKey entry, is overwritten after a yes/no confirmation. Any other
            // selection, including the placeholder, opens RegistSearchConditionKeyWindow modally
            // with the current condition.
            if (searchKey != ViewModel.CommonSearchCondition.NotSelectedKey &&
                (this.DataContext as ViewModel.SearchContentsListViewModel).RegisteredSearchConditions.Values.Any(pair => pair.Key == searchKey))
            {
                if (Dialog.DialogManager.GetInstance().ShowOKCancelDialogForView(Dialog.DialogManager.MSG09_06, ViewModel.DialogType.YesNo, false) == false)
                {
                    return;
                }

                // On success the key is selected again, which also loads its condition and
                // recaptures the snapshot through the selection handler.
                if (PixResult.IsSuccess((this.DataContext as ViewModel.SearchContentsListViewModel).RegistSearchCondition(searchKey, this.GetSearchCondition())))
                {
                    this.AfterRegistSearchCondition(searchKey);
                }
            }
            else
            {
                RegistSearchConditionKeyWindow window = new RegistSearchConditionKeyWindow((this.DataContext as ViewModel.SearchContentsListViewModel), this, this.GetSearchCondition());
                window.ShowDialog();
            }
        }

        // 登録内容を変更して登録する
        private void btnReRegistSearchCondition_Click(object sender, RoutedEventArgs e)
        {
            // Re-register always goes through the key window, passing this window and the current
            // condition, and shows no overwrite confirmation here.
            RegistSearchConditionKeyWindow registKeyWindow
                = new RegistSearchConditionKeyWindow((this.DataContext as ViewModel.SearchContentsListViewModel), this, this.GetSearchCondition());
            registKeyWindow.ShowDialog();
        }

        // 検索開始
        private void btnStartSearch_Click(object sender, RoutedEventArgs e)
        {
            // 詳細検索ウインドウ閉じる
            this.Close();

            // The window closes first; its controls are still read afterwards. With a selected key
            // and no edits, that key is passed on and the temporary NotSelectedKey entry is
            // deleted. Otherwise the current condition is stored under NotSelectedKey and the
            // owner gets a null key. CreateRegistedKeyList hides that entry from the list but uses
            // it to seed m_previousSearchCondition next time.
            string selectedSerarchKey = null;

            // 検索キーがあり、条件に変更がなかった場合
            if (this.m_isSelectedSearchKey && IsUpdatedSearchCondition() == false)
            {
                // 検索キーのリストを渡す
                selectedSerarchKey = (string)this.cbRegistedSearchCondition.SelectedItem;
                // 未選択1個前検索条件削除
                (this.DataContext as ViewModel.SearchContentsListViewModel).DeleteRegisteredSearchCondition(ViewModel.CommonSearchCondition.NotSelectedKey);
            }

            // 選択してるキーがない場合
            if (selectedSerarchKey == null)
            {
                // 仮登録（未選択で登録）
                (this.DataContext as ViewModel.SearchContentsListViewModel).RegistSearchCondition(ViewModel.CommonSearchCondition.NotSelectedKey, this.GetSearchCondition());
            }

            // ダイジェストのリストへ
            m_ownerControl.GetDetailSearchResult(this.GetSearchCondition(), selectedSerarchKey);
        }

        // 検索キーの削除
        private void btnDeleteSearchCondition_Click(object sender, RoutedEventArgs e)
        {
            if (this.cbRegistedSearchCondition == null)
            {
                return;
            }

            var selectedKey = this.cbRegistedSearchCondition.SelectedItem as string;
            // Nothing is deleted when only the placeholder is selected.
            if (selectedKey == null || selectedKey.Equals(this.m_strNoSelectedSearchKey))
            {
                return;
            }

            // Answering No to confirmation MSG09_07 leaves the key and the controls unchanged.
            if (Dialog.DialogManager.GetInstance().ShowOKCancelDialogForView(Dialog.DialogManager.MSG09_07, ViewModel.DialogType.YesNo, false) == false)
            {
                return;
            }

            int result = (this.DataContext as ViewModel.SearchContentsListViewModel).DeleteRegisteredSearchCondition(selectedKey);
            if (PixResult.IsSuccess(result))
            {
                // After a successful delete the placeholder is selected and the controls are
                // reset.
                this.cbRegistedSearchCondition.SelectedIndex = 0;
                this.ClearSearchConditionUI();
            }
        }

        #endregion

        /// <summary>
        /// 検索条件をUIにセットする。
        /// </summary>
        /// <param name="condition"> 検索条件 </param>
        protected override void SetSearchConditionUI(ViewModel.CommonSearchCondition condition)
        {
            // A null condition leaves the controls unchanged.
            if (condition == null)
            {
                return;
            }
            ConvertFreewordTextToTextBox(this.txtFreeword, condition.KeyWords);
            // Broadcast type is set before the station because its SelectionChanged handler
            // refills the station items that ConvertServiceNameToCombobox then searches. Genre and
            // subgenre are passed together in one call.
            ConvertBroadcastTypeToCombobox(this.cbBroadCastType, condition.Broadcasttype);
            ConvertServiceNameToCombobox(this.cbServiceName, condition.BroadcastStaionEx);
            ConvertGenreToCombobox(this.cbGenre, this.cbSubGenre, condition.Genre);
            ConvertTimeZoneToCombobox(this.cbTimeZone, condition.Timezone);
            ConvertWeekDayToCombobox(this.cbWeekDay, condition.Weekday);
            ConvertWatchingTypeToCombobox(this.cbWatchState, condition.IsWatchingtype);
            ConvertProtectedTypeToCombobox(this.cbProtection, condition.IsProtectedtype);
            ConvertRecordResultTypeToCombobox(this.cbRecResult, condition.RecordResulttype);
        }

        /// <summary>
        /// 変更確認用の値を取得し、メンバに格納する
        /// </summary>
        protected override void CaptureSettingValues()
        {
            // 自由語句
            string str_freeword = this.txtFreeword.Text;
            // 放送の種類
            int index_broadcasttype = this.cbBroadCastType.SelectedIndex;
            // 放送局
            int index_serviceName = this.cbServiceName.SelectedIndex;
            // ジャンル
            int index_genre = this.cbGenre.SelectedIndex;
            // 中分類
            int index_subgenre = this.cbSubGenre.SelectedIndex;
            // 時間帯
            int index_timeZone = this.cbTimeZone.SelectedIndex;
            // 曜日
            int index_weekDay = this.cbWeekDay.SelectedIndex;
            // 視聴状態
            int index_watchState = this.cbWatchState.SelectedIndex;
            // プロテクト
            int index_protectedType = this.cbProtection.SelectedIndex;
            // 録画結果
            int index_recResultType = this.cbRecResult.SelectedIndex;

            // 変更確認メソッドを差し込む
            this.IsUpdatedSearchCondition = () =>
            {
                // The closure keeps the captured locals, so each call compares the live controls
                // with the last capture: text by string equality, combo boxes by index. Typing "a"
                // and deleting it again counts as unchanged. A rebuilt station list whose
                // selection lands on the same index also counts as unchanged.
                bool check = str_freeword.Equals(this.txtFreeword.Text); // 自由語句
                check &= index_broadcasttype == this.cbBroadCastType.SelectedIndex; // 放送の種類
                check &= index_serviceName == this.cbServiceName.SelectedIndex; // 放送局
                check &= index_genre == this.cbGenre.SelectedIndex; // ジャンル
                check &= index_subgenre == this.cbSubGenre.SelectedIndex; // 中分類
                check &= index_timeZone == this.cbTimeZone.SelectedIndex; // 時間
                check &= index_weekDay == this.cbWeekDay.SelectedIndex; // 曜日
                check &= index_watchState == this.cbWatchState.SelectedIndex; // 視聴状態
                check &= index_protectedType == this.cbProtection.SelectedIndex; // プロテクト
                check &= index_recResultType == this.cbRecResult.SelectedIndex; // 録画結果

                return !check; // 差異がある場合、trueを返す。
            };
        }

        /// <summary>
        /// 検索条件のUIをクリアする
        /// </summary>
        protected override void ClearSearchConditionUI()
        {
            // Station and subgenre are not set here. They follow from
            // cbBroadCastTypes_SelectionChanged and cbGenre_SelectionChanged, which refill them
            // only when the broadcast type or genre selection actually changes.
            this.txtFreeword.Text = string.Empty;
            this.cbBroadCastType.SelectedIndex = 0;
            this.cbGenre.SelectedIndex = 0;
            this.cbTimeZone.SelectedIndex = 0;
            this.cbWeekDay.SelectedIndex = 0;
            this.cbWatchState.SelectedIndex = 0;
            this.cbProtection.SelectedIndex = 0;
            this.cbRecResult.SelectedIndex = 0;
        }

        /// <summary>
        /// コンボボックスの検索キーリストを作成する
        /// </summary>
        protected override void CreateRegistedKeyList()
        {
            // The placeholder m_strNoSelectedSearchKey is always the first entry, so index 0 means
            // no key throughout this class.
            List<string> list = new List<string>();
            // 未選択の検索キーを追加しておく。
            list.Add(m_strNoSelectedSearchKey);

            // 登録内容の検索キーリストが空ではない場合、追加する
            if ((this.DataContext as ViewModel.SearchContentsListViewModel).RegisteredSearchConditions != null)
            {
                foreach (var key in (this.DataContext as ViewModel.SearchContentsListViewModel).RegisteredSearchConditions.Values.Select(pair => pair.Key))
                {
                    // The temporary NotSelectedKey entry written by btnStartSearch is never
                    // listed. It only fills m_previousSearchCondition when no previous condition
                    // was given, so the last unsaved search can be restored on load.
                    if (key == ViewModel.CommonSearchCondition.NotSelectedKey)
                    {
                        if (m_previousSearchCondition == null)
                        {
                            m_previousSearchCondition = (
                                this.DataContext as ViewModel.SearchContentsListViewModel).GetRegisteredSearchCondition(key);
                        }
                        continue;
                    }
                    list.Add(key);
                }
            }
            // 検索キーをコンボボックスにセットする
            this.cbRegistedSearchCondition.ItemsSource = list;
            // Every rebuild, including the one triggered by a change to RegisteredSearchConditions,
            // returns the selection to the placeholder. AfterRegistSearchCondition selects the
            // just-registered key again afterwards.
            this.cbRegistedSearchCondition.SelectedIndex = 0;
        }

        /// <summary>
        /// F4コマンドで実装ボタンを押します。
        /// </summary>
        /// <returns>F4ボタンを処理できた場合はtrueを返す。</returns>
        protected override bool ClickButtonByF4Command(RoutedEventArgs e)
        {
            // フォーカスのあたってるボタンの実装を呼び出す。
            if (this.btnStartSearch.IsFocused == true)
            {
                // Only the focused button is run, checked in the order below. When none of these
                // buttons has focus, false tells the caller nothing was handled.
                this.btnStartSearch_Click(this.btnStartSearch, e);
                return true;
            }
            else if (this.btnCancelSearch.IsFocused == true)
            {
                this.btnCancelSearch_Click(this.btnCancelSearch, e);
                return true;
            }
            else if (this.btnRegistSearchCondition.IsFocused == true)
            {
                this.btnRegistSearchCondition_Click(this.btnRegistSearchCondition, e);
                return true;
            }
            else if (this.btnReRegistSearchCondition.IsFocused == true)
            {
                this.btnReRegistSearchCondition_Click(this.btnReRegistSearchCondition, e);
                return true;
            }
            else if (this.btnDeleteSearchCondition.IsFocused == true)
            {
                this.btnDeleteSearchCondition_Click(this.btnDeleteSearchCondition, e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// フリーワードのフォーカス確認を行う
        /// </summary>
        /// <returns>フリーワードにフォーカスが当たってるか</returns>
        protected override bool IsFreeWordTextFocused()
        {
            // Either logical focus or keyboard focus counts.
            return (this.txtFreeword.IsFocused || this.txtFreeword.IsKeyboardFocused);
        }

        /// <summary>
        /// コンボボックスが開いている状態で戻るキーが押されたとき、コンボボックスを閉じる
        /// </summary>
        /// <returns>処理したか</returns>
        protected override bool CloseComboboxByBackCommand(RoutedEventArgs e)
        {
            // 放送の種類
            if (this.cbBroadCastType.IsDropDownOpen == true)
            {
                // Only the first open drop-down in the order checked below is closed. Negating the
                // property closes it because it is known to be open. Focus returns to that combo
                // box, and the event is marked handled so the back command goes no further.
                this.cbBroadCastType.IsDropDownOpen = !this.cbBroadCastType.IsDropDownOpen;
                this.cbBroadCastType.Focus();
                e.Handled = true;
                return true;
            }
            // 放送局
            else if (this.cbServiceName.IsDropDownOpen == true)
            {
                this.cbServiceName.IsDropDownOpen = !this.cbServiceName.IsDropDownOpen;
                this.cbServiceName.Focus();
                e.Handled = true;
                return true;
            }
            // ジャンル
            else if (this.cbGenre.IsDropDownOpen == true)
            {
                this.cbGenre.IsDropDownOpen = !this.cbGenre.IsDropDownOpen;
                this.cbGenre.Focus();
                e.Handled = true;
                return true;
            }
            // 中分類
            else if (this.cbSubGenre.IsDropDownOpen == true)
            {
                this.cbSubGenre.IsDropDownOpen = !this.cbSubGenre.IsDropDownOpen;
                this.cbSubGenre.Focus();
                e.Handled = true;
                return true;
            }
            // 時間帯
            else if (this.cbTimeZone.IsDropDownOpen == true)
            {
                this.cbTimeZone.IsDropDownOpen = !this.cbTimeZone.IsDropDownOpen;
                this.cbTimeZone.Focus();
                e.Handled = true;
                return true;
            }
            // 曜日
            else if (this.cbWeekDay.IsDropDownOpen == true)
            {
                this.cbWeekDay.IsDropDownOpen = !this.cbWeekDay.IsDropDownOpen;
                this.cbWeekDay.Focus();
                e.Handled = true;
                return true;
            }
            // 視聴状態
            else if (this.cbWatchState.IsDropDownOpen == true)
            {
                this.cbWatchState.IsDropDownOpen = !this.cbWatchState.IsDropDownOpen;
                this.cbWatchState.Focus();
                e.Handled = true;
                return true;
            }
            // プロテクト
            else if (this.cbProtection.IsDropDownOpen == true)
            {
                this.cbProtection.IsDropDownOpen = !this.cbProtection.IsDropDownOpen;
                this.cbProtection.Focus();
                e.Handled = true;
                return true;
            }
            // 録画結果
            else if (this.cbRecResult.IsDropDownOpen == true)
            {
                this.cbRecResult.IsDropDownOpen = !this.cbRecResult.IsDropDownOpen;
                this.cbRecResult.Focus();
                e.Handled = true;
                return true;
            }
            // 検索キー
            else if (this.cbRegistedSearchCondition.IsDropDownOpen == true)
            {
                this.cbRegistedSearchCondition.IsDropDownOpen = !this.cbRegistedSearchCondition.IsDropDownOpen;
                this.cbRegistedSearchCondition.Focus();
                e.Handled = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 放送局をコンボボックスに変換する。
        /// </summary>
        /// <param name="cb">指定のコンボボックス </param>
        /// <param name="broadcastStation"> 放送局情報 </param>
        protected override void ConvertServiceNameToCombobox(CustomComboBox cb, ViewModel.CommonSearchCondition.BroadCastStation broadcastStation)
        {
            if (cb != null)
            {
                // Service id 0 means no station condition and keeps 'すべて'. Otherwise the id is
                // looked up for BroadcastType.All, first in the first dictionary and then in the
                // second, and the matching channel's display text is used.
                string tempStr = "すべて";
                // 放送局の条件があるとき
                if (broadcastStation.ServiceId != 0)
                {
                    // ComboboxItem作る前に全てのチャンネルからサービスId探す
                    List<ChannelInfo> activeServicelist = null;
                    bool isok = (this.DataContext as ViewModel.SearchContentsListViewModel).BroadcastServiceList.TryGetValue(ViewModel.CommonSearchCondition.BroadcastType.All, out activeServicelist);

                    if (isok && activeServicelist != null)
                    {
                        foreach (var info in activeServicelist)
                        {
                            if (info.ServiceId == broadcastStation.ServiceId)
                            {
                                tempStr = this.CreateDigitalNumberAndServiceNameString(info);
                                break;
                            }
                        }
                    }

                    // 見つからなかった場合、非受信のチャンネルからサービスID探す
                    if (tempStr.Equals("すべて"))
                    {
                        activeServicelist = null;
                        isok = (this.DataContext as ViewModel.SearchContentsListViewModel).BroadcastServiceList_InActive.TryGetValue(ViewModel.CommonSearchCondition.BroadcastType.All, out activeServicelist);
                        if (isok && activeServicelist != null)
                        {
                            foreach (var info in activeServicelist)
                            {
                                if (info.ServiceId == broadcastStation.ServiceId)
                                {
                                    tempStr = this.CreateDigitalNumberAndServiceNameString(info);
                                    break;
                                }
                            }
                        }
                    }
                }

                // もし見つからなかった場合、全てにしておく
                ComboBoxItem _item = this.GetComboboxItemFormServiceNameList(tempStr);
                // The text is searched in cbServiceName and its index then taken in cb. A station
                // found in the All lists but missing from the current broadcast type's items gives
                // index -1 and clears the selection. An id found in neither list, like 0, ends at
                // 'すべて'.
                int _index = cb.Items.IndexOf(_item);
                cb.SelectedIndex = _index;
            }
        }

        /// <summary>
        /// 放送局を検索条件に変換する。
        /// </summary>
        /// <param name="strDigitalNumberAndServiceName"> 文字列 </param>
        /// <param name="serviceId"> サービスID </param>
        /// <returns> 検索条件オブジェクト </returns>
        private ViewModel.CommonSearchCondition.BroadCastStation ConvertServiceNameToBroadCastStation(string strDigitalNumberAndServiceName, ushort serviceId)
        {
            ViewModel.CommonSearchCondition.BroadCastStation broadCastStation = new ViewModel.CommonSearchCondition.BroadCastStation();
            // Null text or 'すべて' returns the station object untouched, meaning no station
            // condition.
            if (strDigitalNumberAndServiceName == null || strDigitalNumberAndServiceName.Equals("すべて"))
            {
                return broadCastStation;
            }

            // Base-class helpers split the display text into the digital number and the service
            // name.
            uint targetNumber = RemoveServiceNameAndConvert(strDigitalNumberAndServiceName);
            string targetServiceName = RemoveDigitalNumberString(strDigitalNumberAndServiceName);

            // TryGetValue(out value) の value が null の可能性があることを示す
            List<ChannelInfo> activeServicelist = null;

            bool isFound = false;
            bool isok = (this.DataContext as ViewModel.SearchContentsListViewModel).BroadcastServiceList.TryGetValue(ViewModel.CommonSearchCondition.BroadcastType.All, out activeServicelist);
            if (isok && activeServicelist != null)
            {
                foreach (var info in activeServicelist)
                {
                    var number = info.DigitalNumber;
                    // A channel matches only when both its digital number and its service id equal
                    // the values from the selected item. The name is kept only on an exact text
                    // match and is otherwise left null.
                    if (number.Equals(targetNumber) && info.ServiceId == serviceId)
                    {
                        broadCastStation.ServiceId = info.ServiceId;
                        broadCastStation.ServiceName = null;
                        if (info.ServiceName != null && info.ServiceName.Equals(targetServiceName))
                        {
                            broadCastStation.ServiceName = info.ServiceName;
                        }

                        isFound = true;
                        break;
                    }
                }
            }

            // ActiveServiceで見つからない場合、非受信のチャンネルリストから探す
            if (!isFound)
            {
                // The second list is tried only if the first had no match; with no match in
                // either, the untouched object is returned.
                activeServicelist = null;
                isok = (this.DataContext as ViewModel.SearchContentsListViewModel).BroadcastServiceList_InActive.TryGetValue(ViewModel.CommonSearchCondition.BroadcastType.All, out activeServicelist);
                if (isok && activeServicelist != null)
                {
                    foreach (var info in activeServicelist)
                    {
                        if (info.DigitalNumber.Equals(targetNumber) && info.ServiceId == serviceId)
                        {
                            broadCastStation.ServiceId = info.ServiceId;
                            broadCastStation.ServiceName = null;
                            if (info.ServiceName != null && info.ServiceName.Equals(targetServiceName))
                            {
                                broadCastStation.ServiceName = info.ServiceName;
                            }

                            break;
                        }
                    }
                }
            }

            return broadCastStation;
        }

        /// <summary>
        /// ジャンル検索条件を変換する。
        /// </summary>
        /// <param name="genreName"> ジャンルテキスト </param>
        /// <returns> 検索条件オブジェクト </returns>
        protected override byte ConvertGenreNameToGenreCode(string genreName)
        {
            byte genreCode = 0;
            if (genreName != null)
            {
                // The code is the genre's position in GenreList minus one, and the first entry
                // maps to 0xFF (all). A name at position 0 gives 0 and then 0xFF; a name at
                // position 3 gives 3 and then 2. A null name gives 0xFF.
                foreach (var nme in (this.DataContext as ViewModel.SearchContentsListViewModel).GenreList)
                {
                    if (genreName.Equals(nme))
                    {
                        break;
                    }
                    genreCode++;
                }
                if (genreCode == 0)
                {
                    genreCode = 0xFF;
                }
            }
            else
            {
                genreCode = 0xFF;
            }

            if (genreCode != 0xFF)
            {
                genreCode--;
            }

            return genreCode;
        }

        /// <summary>
        /// サブジャンル検索条件を変換する。
        /// </summary>
        /// <param name="genreName"> ジャンルテキスト </param>
        /// <returns> 検索条件オブジェクト </returns>
        protected override byte ConvertSubgenreNameToSubgenreCode(string genreName)
        {
            byte subGenreCode = 0;

            // TryGetValue(out value) の value が null の可能性があることを示す
            List<string> list = null;
            // The subgenre list is found by genre name, and the selected subgenre's position in it
            // is counted like the genre code. Position 0 or no selection gives 255, and position 2
            // gives 1. The count runs over the view model's list, not the list shown after
            // RemoveEmptyStringForList.
            bool isok = (this.DataContext as ViewModel.SearchContentsListViewModel).SubGenreList.TryGetValue(genreName, out list);
            if (isok && list != null)
            {
                var subGenreTxt = this.cbSubGenre.SelectedItem as string;
                if (subGenreTxt != null)
                {
                    foreach (var subGenreStr in list)
                    {
                        if (subGenreTxt.Equals(subGenreStr))
                        {
                            break;
                        }
                        subGenreCode++;

                        // セキュリティ用。
                        if (subGenreCode > 30)
                        {
                            // Past 30 the count stops and the result becomes 255.
                            subGenreCode = 0;
                            break;
                        }
                    }
                }
            }

            // 見つからなかった場合
            if (subGenreCode == 0)
            {
                subGenreCode = 255;
            }
            else
            {
                subGenreCode--;
            }

            return subGenreCode;
        }

        /// <summary>
        /// IMEをオフにする
        /// </summary>
        private void txtFreeword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the free-word box switches the IME off for the current input method, not
            // just for this box.
            InputMethod.Current.ImeState = InputMethodState.Off;
        }
    }
}
