/*
 * Base WPF window for search-condition dialogs. It maps CommonSearchCondition enum values to
 * Japanese combo-box labels and back, and it builds channel entries of the form wide three-digit
 * number, full-width colon, then service name. It also routes remote-control and keyboard input.
 * Raw window messages reach WndProc once AddHookWindowMessage has run: RcKbdManager sees them
 * first, and keys it accepts are passed on to the owner window. Routed STVCommand events wired by
 * InitAddHandler either close the window or go through overridable hooks, and each of those paths
 * checks IsFreeWordTextFocused first. Several virtual members are empty or return defaults here,
 * so a derived window can override them.
 */
using Ixtevik.Common.Win32API;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using CommonSearchCondition = Ixtevik.DTV_X.ViewModel.CommonSearchCondition;

namespace Ixtevik.DTV_X.View.SearchConditionWindow
{
    /// <summary>
    /// Holds no search state of its own beyond a few protected fields. Everything else is
    /// conversion helpers and input routing that derived dialogs build on.
    /// </summary>
    public class BaseSearchConditionWindow : Window
    {
        /// <summary>
        /// Registered with no metadata, so the value defaults to false until set. The registered
        /// name must match the CLR wrapper below so XAML bindings resolve to this property. The two
        /// registrations that follow use the same pattern.
        /// </summary>
        public static readonly DependencyProperty IsVisibleRegistButtonProp =
            DependencyProperty.Register(name: "IsVisibleRegistButton", propertyType: typeof(bool), ownerType: typeof(BaseSearchConditionWindow));

        public static readonly DependencyProperty IsVisibleReRegistButtonProp =
            DependencyProperty.Register(name: "IsVisibleReRegistButton", propertyType: typeof(bool), ownerType: typeof(BaseSearchConditionWindow));

        public static readonly DependencyProperty IsVisibleDeleteSearchKeyButtonProp =
            DependencyProperty.Register(name: "IsVisibleDeleteSearchKeyButton", propertyType: typeof(bool), ownerType: typeof(BaseSearchConditionWindow));


        /// <summary>
        /// CLR wrappers go straight to GetValue/SetValue with no extra logic. A binding or style
        /// that sets the dependency property directly bypasses these setters, so nothing should be
        /// added here that must always run.
        /// </summary>
        public bool IsVisibleRegistButton
        {
            get { return (bool)GetValue(IsVisibleRegistButtonProp); }
            set { SetValue(IsVisibleRegistButtonProp, value); }
        }
        public bool IsVisibleReRegistButton
        {
            get { return (bool)GetValue(IsVisibleReRegistButtonProp); }
            set { SetValue(IsVisibleReRegistButtonProp, value); }
        }
        public bool IsVisibleDeleteSearchKeyButton
        {
            get { return (bool)GetValue(IsVisibleDeleteSearchKeyButtonProp); }
            set { SetValue(IsVisibleDeleteSearchKeyButtonProp, value); }
        }

        /// <summary>
        /// Needs a real window handle, so call it after the window's source exists (for example
        /// from SourceInitialized or later). Before that, WindowInteropHelper.Handle is zero and no
        /// HwndSource can be found for it. Each call adds one more hook, so calling it twice makes
        /// WndProc run twice per message.
        /// </summary>
        protected void AddHookWindowMessage()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HwndSource source = HwndSource.FromHwnd(hwnd);
            source.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Called for every Win32 message sent to this window. The remote/keyboard manager
        /// singleton decides first; only when it returns S_OK is the message treated as consumed.
        /// Otherwise handled is set false and WPF processes the message normally.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            RcKbdManager ptrRcKbdMgr = RcKbdManager.GetInstance();
            // The manager may be null, in which case every message falls through to normal WPF
            // handling.
            if (ptrRcKbdMgr != null &&  RemoconResult.S_OK == ptrRcKbdMgr.ProcessMessage(msg, wParam, lParam, this))
            {
                // Messages whose wParam is 0x08 or 0x1B are not forwarded. A message is also kept
                // here while the free-word text box reports focus, so the owner doesn't act on it
                // while the user types.
                if ((wParam.ToInt64() != 0x08) &&
                    (wParam.ToInt64() != 0x1B) &&
                    (IsFreeWordTextFocused() == false))
                {
                    // Sends the same message, with the same msg, wParam and lParam, synchronously
                    // to the owner window's handle, so the owner also reacts to keys handled here.
                    // This relies on Owner being set before such a key arrives.
                    IntPtr hMainWnd = new WindowInteropHelper(this.Owner).Handle;
                    Win32API.SendMessage(hMainWnd, (uint)msg, wParam, lParam);
                }
                // Marked handled even when the message was not forwarded, so WPF never processes a
                // key the manager accepted.
                handled = true; 
                return IntPtr.Zero;
            }
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Wires routed STVCommand events to three actions. Screen-switch commands go to
        /// TransitWindow, which closes the window. The keyboard recorded-list command goes to
        /// F4KeyCommand. Back and Clear both go to Back. Derived windows that override this must
        /// call the base version or these commands stop closing the dialog.
        /// </summary>
        protected virtual void InitAddHandler()
        {
            // SubWindowクラスで送信されるキーイベント受取準備
            this.AddHandler(STVCommand.TerminateCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                TransitWindow(sdr, args);
            }));
            this.AddHandler(STVCommand.SwitchViewerCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                TransitWindow(sdr, args);
            }));
            this.AddHandler(STVCommand.ReservationListCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                TransitWindow(sdr, args);
            }));
            this.AddHandler(STVCommand.KbdReservationListCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                TransitWindow(sdr, args);
            }));
            this.AddHandler(STVCommand.RecordedListCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                TransitWindow(sdr, args);
            }));
            this.AddHandler(STVCommand.KbdRecordedListCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                // Unlike the other list commands, the keyboard recorded-list one first gets a
                // chance to click a button via the F4 hook before any close.
                F4KeyCommand(sdr, args);
            }));
            this.AddHandler(STVCommand.ProgramScheduleCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                TransitWindow(sdr, args);
            }));
            this.AddHandler(STVCommand.KbdProgramScheduleCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                TransitWindow(sdr, args);
            }));
            this.AddHandler(STVCommand.BackCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                // Back and Clear share one path, so Clear also first tries to close an open combo
                // box and otherwise closes the window.
                Back(sdr, args);
            }));
            this.AddHandler(STVCommand.ClearCommandInput, new RoutedEventHandler((object sdr, RoutedEventArgs args) =>
            {
                Back(sdr, args);
            }));
        }

        /// <summary>
        /// Fills the dialog's controls from a condition. Empty here; derived windows supply the
        /// control-specific code, typically using the ConvertXToCombobox helpers below.
        /// </summary>
        protected virtual void SetSearchConditionUI(CommonSearchCondition condition)
        {
            
        }

        /// <summary>
        /// Resets the dialog's controls. No-op in the base class.
        /// </summary>
        protected virtual void ClearSearchConditionUI()
        {

        }

        /// <summary>
        /// Reads the current control values back into condition state. No-op in the base class; the
        /// ConvertStringToX helpers are the inverse mappings it would use.
        /// </summary>
        protected virtual void CaptureSettingValues()
        {

        }

        /// <summary>
        /// Builds the list of registered search keys. No-op in the base class.
        /// </summary>
        protected virtual void CreateRegistedKeyList()
        {

        }

        /// <summary>
        /// Handles the F4-style key in three stages. While the free-word text has focus, it
        /// swallows the event. Otherwise it lets the button hook act, and only when that hook
        /// returns false does it close the window.
        /// </summary>
        protected virtual void F4KeyCommand(object sender, RoutedEventArgs e)
        {
            // Setting Handled stops the routed event from bubbling further, so the key is
            // effectively ignored while typing.
            if (IsFreeWordTextFocused())
            {
                e.Handled = true;
                return;
            }
            // F4ボタンクリック可能できるかどうかチェックする
            if ((ClickButtonByF4Command(e) == true))
            {
                return;
            }
            // F4ボタンクリック可能できない場合、Windowを閉じる
            TransitWindow(sender, e);
        }

        /// <summary>
        /// Shared close action for the screen-switch commands and the fall-through of F4 and Back.
        /// Close runs the normal WPF closing sequence, so Closing handlers can still cancel it.
        /// </summary>
        protected virtual void TransitWindow(object sender, RoutedEventArgs e)
        {
            // Guard against closing while the user is typing free words; the event is consumed
            // instead.
            if (IsFreeWordTextFocused())
            {
                e.Handled = true;
                return;
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Back and Clear first try to close an open combo box, and close the window only if the
        /// hook reports it did nothing.
        /// </summary>
        protected virtual void Back(object sender, RoutedEventArgs e)
        {
            if (IsFreeWordTextFocused())
            {
                e.Handled = true;
                return;
            }
            // コンボボックスの表示/非表示を切り替えようとしたかどうかチェックする
            if (CloseComboboxByBackCommand(e) == true)
            {
                return;
            }
            // コンボボックスを閉じなかった場合、Windowを閉じる
            TransitWindow(sender, e);
        }
        /// <summary>
        /// Hook for F4. A true result stops F4KeyCommand before it closes the window.
        /// </summary>
        protected virtual bool ClickButtonByF4Command(RoutedEventArgs e)
        {
            // true の場合、ボタンクリックを無視する。false の場合、ボタンクリックを処理する。
            return true;
        }

        /// <summary>
        /// Base always reports no focus; derived windows with a free-word box override it, which
        /// makes every key path above swallow input while that box has focus.
        /// </summary>
        protected virtual bool IsFreeWordTextFocused()
        {
            return false;
        }

        /// <summary>
        /// Hook for Back/Clear. True means the key was used on a combo box and the window stays
        /// open.
        /// </summary>
        protected virtual bool CloseComboboxByBackCommand(RoutedEventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Joins the keywords with single spaces into the text box. For example ["news","sports"]
        /// gives "news sports", and an empty list gives an empty box. When text is non-null,
        /// keywordList must also be non-null, because the loop has no guard for it.
        /// </summary>
        protected virtual void ConvertFreewordTextToTextBox(TextBox text, List<string> keywordList)
        {
            if (text != null)
            {
                // TextBoxに設定する文字列を作成
                StringBuilder strbList = new StringBuilder();
                foreach (var keyword in keywordList)
                {
                    strbList.Append(keyword);
                    strbList.Append(" ");
                }
                // 最後のスペースを削除
                if (strbList.Length > 0)
                {
                    strbList.Remove(strbList.Length - 1, 1);
                }
                var strKeywordList = strbList.ToString();
                // ↑で作成した文字列をTextBoxに表示
                text.Text = strKeywordList;
            }
        }

        /// <summary>
        /// Turns an enum value into its label and selects the item with that exact text. If the
        /// label isn't among the combo's items, IndexOf gives -1 and the selection is cleared. An
        /// enum value with no case leaves the selection untouched.
        /// </summary>
        protected virtual void ConvertBroadcastTypeToCombobox(CustomComboBox cb, CommonSearchCondition.BroadcastType type)
        {
            if (cb != null)
            {
                string strText = string.Empty;
                switch (type)
                {
                    case CommonSearchCondition.BroadcastType.All:
                        // Labels must match the combo items character for character, including the
                        // full-width letters in the BS and CS labels, or the lookup fails.
                        strText = "すべて";
                        break;
                    case CommonSearchCondition.BroadcastType.TR:
                        strText = "地上Ｄ";
                        break;
                    case CommonSearchCondition.BroadcastType.BS:
                        strText = "ＢＳ";
                        break;
                    case CommonSearchCondition.BroadcastType.CS:
                        strText = "ＣＳ";
                        break;
                    default:
                        break;
                }
                if (string.Empty.Equals(strText) == false)
                {
                    int index = cb.Items.IndexOf(strText);
                    cb.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Base does nothing; channel selection is left to derived windows because the item text
        /// depends on the channel list they load.
        /// </summary>
        protected virtual void ConvertServiceNameToCombobox(CustomComboBox cb, CommonSearchCondition.BroadCastStation broadcastStation)
        {
        }

        /// <summary>
        /// Selects both genre and subgenre combos. Genre code 255 is treated as the "すべて" (all)
        /// entry and leaves the subgenre combo untouched. Any other code is resolved to names
        /// through the view model. Both combos must be non-null or nothing happens.
        /// </summary>
        protected virtual void ConvertGenreToCombobox(CustomComboBox cbGenre, CustomComboBox cbSubGenre, Genre genre)
        {
            if (cbGenre != null && cbSubGenre != null)
            {
                string category = null;
                string subCategory = null;
                int iResult = 0;
                int index = -1;
                int subIndex = -1;

                if (genre.GenreCode == 255)
                {
                    category = "すべて";
                    index = cbGenre.Items.IndexOf(category);
                    cbGenre.SelectedIndex = index;
                }
                else
                {
                    // DataContext must be a SearchCommonViewModel here; the cast yields null for
                    // any other type and the call would then fail.
                    iResult = (DataContext as SearchCommonViewModel).GetGenreName(genre.GenreCode, genre.SubGenreCode, out category, out subCategory);
                    // On a failed name lookup both combos keep their current selection.
                    if (PixResult.IsSuccess(iResult))
                    {
                        index = cbGenre.Items.IndexOf(category);
                        cbGenre.SelectedIndex = index;

                        // A null subcategory name is treated as the subgenre "すべて" (all) entry, so
                        // a genre without a subgenre still selects the all item.
                        if (subCategory == null)
                        {
                            subCategory = "すべて";
                        }
                        subIndex = cbSubGenre.Items.IndexOf(subCategory);
                        cbSubGenre.SelectedIndex = subIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the broadcast-type helper: label lookup, -1 clears the selection, and an
        /// unmatched enum value changes nothing. The label pairs here must stay in step with
        /// ConvertStringToIsFreeCAMode and ConvertIsFreeCAModeToString.
        /// </summary>
        protected virtual void ConvertIsFreeCAModeToCombobox(CustomComboBox cb, CommonSearchCondition.IsFreeCAMode mode)
        {
            if (cb != null)
            {
                string strText = string.Empty;
                switch (mode)
                {
                    case CommonSearchCondition.IsFreeCAMode.All:
                        strText = "すべて";
                        break;
                    case CommonSearchCondition.IsFreeCAMode.Pay:
                        strText = "無料";
                        break;
                    case CommonSearchCondition.IsFreeCAMode.Free:
                        strText = "有料";
                        break;
                    default:
                        break;
                }
                if (string.Empty.Equals(strText) == false)
                {
                    int index = cb.Items.IndexOf(strText);
                    cb.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Time-zone labels carry their hour ranges inside the text, so the combo items must
        /// contain exactly the same strings, including the full-width tilde. The ranges overlap,
        /// for example morning 5:00–11:00 and noon 10:00–16:00, and the selection follows the enum
        /// value, not a clock time.
        /// </summary>
        protected virtual void ConvertTimeZoneToCombobox(CustomComboBox cb, CommonSearchCondition.TimeZone timeZone)
        {
            if (cb != null)
            {
                string strText = string.Empty;
                switch (timeZone)
                {
                    case CommonSearchCondition.TimeZone.All:
                        strText = "すべて";
                        break;
                    case CommonSearchCondition.TimeZone.Earlymorning:
                        strText = "早朝 3:00～6:00";
                        break;
                    case CommonSearchCondition.TimeZone.Morning:
                        strText = "朝 5:00～11:00";
                        break;
                    case CommonSearchCondition.TimeZone.Noon:
                        strText = "昼 10:00～16:00";
                        break;
                    case CommonSearchCondition.TimeZone.Evening:
                        strText = "夕方 15:00～19:00";
                        break;
                    case CommonSearchCondition.TimeZone.Night:
                        strText = "夜 18:00～23:00";
                        break;
                    case CommonSearchCondition.TimeZone.Midnight:
                        strText = "深夜 22:00～4:00";
                        break;
                    default:
                        break;
                }
                if (string.Empty.Equals(strText) == false)
                {
                    int index = cb.Items.IndexOf(strText);
                    cb.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Maps All to "すべて" and each weekday to its single-character label, then selects it in the
        /// combo. The ConvertStringToWeekDay helper uses the same label table, so the two must
        /// change together.
        /// </summary>
        protected virtual void ConvertWeekDayToCombobox(CustomComboBox cb, CommonSearchCondition.WeekDay weekDay)
        {
            if (cb != null)
            {
                string strText = string.Empty;
                switch (weekDay)
                {
                    case CommonSearchCondition.WeekDay.All:
                        strText = "すべて";
                        break;
                    case CommonSearchCondition.WeekDay.Sunday:
                        strText = "日";
                        break;
                    case CommonSearchCondition.WeekDay.Monday:
                        strText = "月";
                        break;
                    case CommonSearchCondition.WeekDay.Tuesday:
                        strText = "火";
                        break;
                    case CommonSearchCondition.WeekDay.Wednesday:
                        strText = "水";
                        break;
                    case CommonSearchCondition.WeekDay.Thursday:
                        strText = "木";
                        break;
                    case CommonSearchCondition.WeekDay.Friday:
                        strText = "金";
                        break;
                    case CommonSearchCondition.WeekDay.Saturday:
                        strText = "土";
                        break;
                    default:
                        break;
                }
                if (string.Empty.Equals(strText) == false)
                {
                    int index = cb.Items.IndexOf(strText);
                    cb.SelectedIndex = index;
                }
            }

        }

        /// <summary>
        /// Three-way watched/unwatched/all selection using the same lookup-by-label pattern.
        /// </summary>
        protected virtual void ConvertWatchingTypeToCombobox(CustomComboBox cb, CommonSearchCondition.IsWatchingType watchingType)
        {
            if (cb != null)
            {
                string strText = string.Empty;
                switch (watchingType)
                {
                    case CommonSearchCondition.IsWatchingType.All:
                        strText = "すべて";
                        break;
                    case CommonSearchCondition.IsWatchingType.AfterWatch:
                        strText = "視聴済み";
                        break;
                    case CommonSearchCondition.IsWatchingType.BeforeWatch:
                        strText = "未視聴";
                        break;
                    default:
                        break;
                }
                if (string.Empty.Equals(strText) == false)
                {
                    int index = cb.Items.IndexOf(strText);
                    cb.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Protected/unprotected/all selection using the same lookup-by-label pattern.
        /// </summary>
        protected virtual void ConvertProtectedTypeToCombobox(CustomComboBox cb, CommonSearchCondition.IsProtectedType protectedType)
        {
            if (cb != null)
            {
                string strText = string.Empty;
                switch (protectedType)
                {
                    case CommonSearchCondition.IsProtectedType.All:
                        strText = "すべて";
                        break;
                    case CommonSearchCondition.IsProtectedType.Protected:
                        strText = "保護";
                        break;
                    case CommonSearchCondition.IsProtectedType.NotProtected:
                        strText = "未保護";
                        break;
                    default:
                        break;
                }
                if (string.Empty.Equals(strText) == false)
                {
                    int index = cb.Items.IndexOf(strText);
                    cb.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Recording result selection. Success, Partial and Fail each have their own label, and the
        /// reverse mapping in ConvertStringToRecordResultType must use the same three strings.
        /// </summary>
        protected virtual void ConvertRecordResultTypeToCombobox(CustomComboBox cb, CommonSearchCondition.RecordResultType recResultType)
        {
            if (cb != null)
            {
                string strText = string.Empty;
                switch (recResultType)
                {
                    case CommonSearchCondition.RecordResultType.All:
                        strText = "すべて";
                        break;
                    case CommonSearchCondition.RecordResultType.Success:
                        strText = "成功";
                        break;
                    case CommonSearchCondition.RecordResultType.Partial:
                        strText = "中断";
                        break;
                    case CommonSearchCondition.RecordResultType.Fail:
                        strText = "中止";
                        break;
                    default:
                        break;
                }
                if (string.Empty.Equals(strText) == false)
                {
                    int index = cb.Items.IndexOf(strText);
                    cb.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Maps a list of broadcast types to labels, keeping input order and duplicates. A null
        /// list gives an empty list, and values without a case are dropped. For example [TR, BS]
        /// gives ["地上Ｄ", "ＢＳ"].
        /// </summary>
        protected List<string> ConvertBroadcastTypeToString(List<CommonSearchCondition.BroadcastType> broadcastTypeList)
        {
            List<string> strBroadcastTypeList = new List<string>();
            if (broadcastTypeList != null)
            {
                foreach (var broadcastType in broadcastTypeList)
                {
                    string strBroadcastType = string.Empty;
                    switch (broadcastType)
                    {
                        case CommonSearchCondition.BroadcastType.All:
                            strBroadcastType = "すべて";
                            break;
                        case CommonSearchCondition.BroadcastType.TR:
                            strBroadcastType = "地上Ｄ";
                            break;
                        case CommonSearchCondition.BroadcastType.BS:
                            strBroadcastType = "ＢＳ";
                            break;
                        case CommonSearchCondition.BroadcastType.CS:
                            strBroadcastType = "ＣＳ";
                            break;
                        default:
                            break;
                    }
                    if (string.Empty.Equals(strBroadcastType) == false)
                    {
                        strBroadcastTypeList.Add(strBroadcastType);
                    }
                }
            }
            return strBroadcastTypeList;
        }

        /// <summary>
        /// List form of the free-CA mapping, with the same label table as the combo helper. Null
        /// gives an empty list and unmatched values are skipped.
        /// </summary>
        protected List<string> ConvertIsFreeCAModeToString(List<CommonSearchCondition.IsFreeCAMode> isFreeCAModeList)
        {
            List<string> strIsFreeCAModeList = new List<string>();
            if (isFreeCAModeList != null)
            {
                foreach (var isFreeCAMode in isFreeCAModeList)
                {
                    string strIsFreeCAMode = string.Empty;
                    switch (isFreeCAMode)
                    {
                        case CommonSearchCondition.IsFreeCAMode.All:
                            strIsFreeCAMode = "すべて";
                            break;
                        case CommonSearchCondition.IsFreeCAMode.Pay:
                            strIsFreeCAMode = "無料";
                            break;
                        case CommonSearchCondition.IsFreeCAMode.Free:
                            strIsFreeCAMode = "有料";
                            break;
                        default:
                            break;
                    }
                    if (string.Empty.Equals(strIsFreeCAMode) == false)
                    {
                        strIsFreeCAModeList.Add(strIsFreeCAMode);
                    }
                }
            }
            return strIsFreeCAModeList;
        }

        /// <summary>
        /// List form of the time-zone mapping; each entry becomes the full label with its hour
        /// range. Null gives an empty list and unmatched values are skipped.
        /// </summary>
        protected List<string> ConvertTimeZoneToString(List<CommonSearchCondition.TimeZone> timeZoneList)
        {
            List<string> strTimeZoneList = new List<string>();
            if (timeZoneList != null)
            {
                foreach (var timeZone in timeZoneList)
                {
                    string strTimeZone = string.Empty;
                    switch (timeZone)
                    {
                        case CommonSearchCondition.TimeZone.All:
                            strTimeZone = "すべて";
                            break;
                        case CommonSearchCondition.TimeZone.Earlymorning:
                            strTimeZone = "早朝 3:00～6:00";
                            break;
                        case CommonSearchCondition.TimeZone.Morning:
                            strTimeZone = "朝 5:00～11:00";
                            break;
                        case CommonSearchCondition.TimeZone.Noon:
                            strTimeZone = "昼 10:00～16:00";
                            break;
                        case CommonSearchCondition.TimeZone.Evening:
                            strTimeZone = "夕方 15:00～19:00";
                            break;
                        case CommonSearchCondition.TimeZone.Night:
                            strTimeZone = "夜 18:00～23:00";
                            break;
                        case CommonSearchCondition.TimeZone.Midnight:
                            strTimeZone = "深夜 22:00～4:00";
                            break;
                        default:
                            break;
                    }
                    if (string.Empty.Equals(strTimeZone) == false)
                    {
                        strTimeZoneList.Add(strTimeZone);
                    }
                }
            }
            return strTimeZoneList;
        }

        /// <summary>
        /// List form of the weekday mapping. For example [Sunday, Saturday] gives ["日", "土"]. Null
        /// gives an empty list.
        /// </summary>
        protected List<string> ConvertWeekDayToString(List<CommonSearchCondition.WeekDay> weekDayList)
        {
            List<string> strWeekDayList = new List<string>();
            if (weekDayList != null)
            {
                foreach (var weekDay in weekDayList)
                {
                    string strWeekDay = string.Empty;
                    switch (weekDay)
                    {
                        case CommonSearchCondition.WeekDay.All:
                            strWeekDay = "すべて";
                            break;
                        case CommonSearchCondition.WeekDay.Sunday:
                            strWeekDay = "日";
                            break;
                        case CommonSearchCondition.WeekDay.Monday:
                            strWeekDay = "月";
                            break;
                        case CommonSearchCondition.WeekDay.Tuesday:
                            strWeekDay = "火";
                            break;
                        case CommonSearchCondition.WeekDay.Wednesday:
                            strWeekDay = "水";
                            break;
                        case CommonSearchCondition.WeekDay.Thursday:
                            strWeekDay = "木";
                            break;
                        case CommonSearchCondition.WeekDay.Friday:
                            strWeekDay = "金";
                            break;
                        case CommonSearchCondition.WeekDay.Saturday:
                            strWeekDay = "土";
                            break;
                        default:
                            break;
                    }
                    if (string.Empty.Equals(strWeekDay) == false)
                    {
                        strWeekDayList.Add(strWeekDay);
                    }
                }
            }
            return strWeekDayList;
        }

        /// <summary>
        /// List form of the watching-type mapping. Null gives an empty list and unmatched values
        /// are skipped.
        /// </summary>
        protected List<string> ConvertWatchingTypeToString(List<CommonSearchCondition.IsWatchingType> watchingTypeList)
        {
            List<string> strWatchingTypeList = new List<string>();
            if (watchingTypeList != null)
            {
                foreach (var watchingType in watchingTypeList)
                {
                    string strWatchingType = string.Empty;
                    switch (watchingType)
                    {
                        case CommonSearchCondition.IsWatchingType.All:
                            strWatchingType = "すべて";
                            break;
                        case CommonSearchCondition.IsWatchingType.AfterWatch:
                            strWatchingType = "視聴済み";
                            break;
                        case CommonSearchCondition.IsWatchingType.BeforeWatch:
                            strWatchingType = "未視聴";
                            break;
                        default:
                            break;
                    }
                    if (string.Empty.Equals(strWatchingType) == false)
                    {
                        strWatchingTypeList.Add(strWatchingType);
                    }
                }
            }
            return strWatchingTypeList;
        }

        /// <summary>
        /// List form of the protected-type mapping. The case order differs from the combo helper
        /// but the label pairs are the same.
        /// </summary>
        protected List<string> ConvertProtectedTypeToString(List<CommonSearchCondition.IsProtectedType> protectedTypeList)
        {
            List<string> strProtectedTypeList = new List<string>();
            if (protectedTypeList != null)
            {
                foreach (var protectedType in protectedTypeList)
                {
                    string strProtectedType = string.Empty;
                    switch (protectedType)
                    {
                        case CommonSearchCondition.IsProtectedType.All:
                            strProtectedType = "すべて";
                            break;
                        case CommonSearchCondition.IsProtectedType.NotProtected:
                            strProtectedType = "未保護";
                            break;
                        case CommonSearchCondition.IsProtectedType.Protected:
                            strProtectedType = "保護";
                            break;
                        default:
                            break;
                    }
                    if (string.Empty.Equals(strProtectedType) == false)
                    {
                        strProtectedTypeList.Add(strProtectedType);
                    }
                }
            }
            return strProtectedTypeList;
        }

        /// <summary>
        /// List form of the recording-result mapping, with the same labels as
        /// ConvertRecordResultTypeToCombobox.
        /// </summary>
        protected List<string> ConvertRecResultTypeToString(List<CommonSearchCondition.RecordResultType> recResultTypeList)
        {
            List<string> strProtectedTypeList = new List<string>();
            if (recResultTypeList != null)
            {
                foreach (var prectedType in recResultTypeList)
                {
                    string strProtectedType = string.Empty;
                    switch (prectedType)
                    {
                        case CommonSearchCondition.RecordResultType.All:
                            strProtectedType = "すべて";
                            break;
                        case CommonSearchCondition.RecordResultType.Success:
                            strProtectedType = "成功";
                            break;
                        case CommonSearchCondition.RecordResultType.Partial:
                            strProtectedType = "中断";
                            break;
                        case CommonSearchCondition.RecordResultType.Fail:
                            strProtectedType = "中止";
                            break;
                        default:
                            break;
                    }
                    if (string.Empty.Equals(strProtectedType) == false)
                    {
                        strProtectedTypeList.Add(strProtectedType);
                    }
                }
            }
            return strProtectedTypeList;
        }

        /// <summary>
        /// Builds channel combo items: first a header entry, then one entry per channel in input
        /// order. A null channel list returns an empty list with no header, so callers can't rely
        /// on index 0 being the header in that case.
        /// </summary>
        protected List<string> CreateServiceNameListforComboboxItems(List<ChannelInfo> chInfoList, bool isActive)
        {
            List<string> list = new List<string>();
            if (chInfoList == null)
            {
                return list;
            }
            // 選択可能の場合は「すべて」をリストに入れる。そうでない場合は「-----」をリストに入れる
            if (isActive == true)
            {
                // Index 0 is the header, so channel entries start at index 1 and combo indices are
                // offset by one from positions in chInfoList.
                list.Add("すべて");
            }
            else
            {
                list.Add("-------------------------");
            }

            foreach (var chInfo in chInfoList)
            {
                // Entries of ServiceType.Data are left out, so the combo can have fewer items than
                // the channel list has entries.
                if (chInfo.ServiceType != ServiceType.Data)
                {
                    // 通信常設の場合は弾く
                    list.Add(CreateDigitalNumberAndServiceNameString(chInfo));
                }
            }
            return list;
        }


        /// <summary>
        /// Reverse of the broadcast-type label mapping. A null or unknown string falls back to All
        /// rather than failing, so a typo in a label silently widens the search.
        /// </summary>
        protected virtual CommonSearchCondition.BroadcastType ConvertStrirngToBroadcastType(string value)
        {
            CommonSearchCondition.BroadcastType broadcast = CommonSearchCondition.BroadcastType.All;
            if (value != null)
            {
                switch (value)
                {
                    case "すべて":
                        broadcast = CommonSearchCondition.BroadcastType.All;
                        break;
                    case "地上Ｄ":
                        broadcast = CommonSearchCondition.BroadcastType.TR;
                        break;
                    case "ＢＳ":
                        broadcast = CommonSearchCondition.BroadcastType.BS;
                        break;
                    case "ＣＳ":
                        broadcast = CommonSearchCondition.BroadcastType.CS;
                        break;
                    default:
                        break;
                }
            }
            return broadcast;
        }

        /// <summary>
        /// Base returns a default-constructed station. Derived windows override it to resolve a
        /// combo entry, typically with the number and name split helpers below.
        /// </summary>
        protected virtual CommonSearchCondition.BroadCastStation ConvertServiceNameToBroadCastStation(string serviceName)
        {
            return new CommonSearchCondition.BroadCastStation();
        }

        /// <summary>
        /// Base always returns 0; genre name resolution is left to derived windows.
        /// </summary>
        protected virtual byte ConvertGenreNameToGenreCode(string genreName)
        {
            return 0;
        }

        /// <summary>
        /// Base always returns 0 for the subgenre code.
        /// </summary>
        protected virtual byte ConvertSubgenreNameToSubgenreCode(string genreName)
        {
            return 0;
        }

        /// <summary>
        /// Reverse of the free-CA label mapping; null or unknown input gives All.
        /// </summary>
        protected virtual CommonSearchCondition.IsFreeCAMode ConvertStringToIsFreeCAMode(string strIsFreeCA)
        {
            CommonSearchCondition.IsFreeCAMode mode = CommonSearchCondition.IsFreeCAMode.All;
            if (strIsFreeCA != null)
            {
                switch (strIsFreeCA)
                {
                    case "すべて":
                        mode = CommonSearchCondition.IsFreeCAMode.All;
                        break;
                    case "無料":
                        mode = CommonSearchCondition.IsFreeCAMode.Pay;
                        break;
                    case "有料":
                        mode = CommonSearchCondition.IsFreeCAMode.Free;
                        break;
                    default:
                        break;
                }
            }
            return mode;
        }

        /// <summary>
        /// Reverse of the time-zone mapping. The whole label, hour range included, must match, for
        /// example "朝 5:00～11:00" gives Morning. Anything else gives All.
        /// </summary>
        protected virtual CommonSearchCondition.TimeZone ConvertStringToTimeZone(string strTimeZone)
        {
            CommonSearchCondition.TimeZone timeZone = CommonSearchCondition.TimeZone.All;
            if (strTimeZone != null)
            {
                switch (strTimeZone)
                {
                    case "すべて":
                        timeZone = CommonSearchCondition.TimeZone.All;
                        break;
                    case "早朝 3:00～6:00":
                        timeZone = CommonSearchCondition.TimeZone.Earlymorning;
                        break;
                    case "朝 5:00～11:00":
                        timeZone = CommonSearchCondition.TimeZone.Morning;
                        break;
                    case "昼 10:00～16:00":
                        timeZone = CommonSearchCondition.TimeZone.Noon;
                        break;
                    case "夕方 15:00～19:00":
                        timeZone = CommonSearchCondition.TimeZone.Evening;
                        break;
                    case "夜 18:00～23:00":
                        timeZone = CommonSearchCondition.TimeZone.Night;
                        break;
                    case "深夜 22:00～4:00":
                        timeZone = CommonSearchCondition.TimeZone.Midnight;
                        break;
                    default:
                        break;
                }
            }
            return timeZone;
        }

        /// <summary>
        /// Reverse of the weekday mapping; null or an unknown label gives All.
        /// </summary>
        protected virtual CommonSearchCondition.WeekDay ConvertStringToWeekDay(string strWeekDay)
        {
            CommonSearchCondition.WeekDay weekDay = CommonSearchCondition.WeekDay.All;
            if (strWeekDay != null)
            {
                switch (strWeekDay)
                {
                    case "すべて":
                        weekDay = CommonSearchCondition.WeekDay.All;
                        break;
                    case "日":
                        weekDay = CommonSearchCondition.WeekDay.Sunday;
                        break;
                    case "月":
                        weekDay = CommonSearchCondition.WeekDay.Monday;
                        break;
                    case "火":
                        weekDay = CommonSearchCondition.WeekDay.Tuesday;
                        break;
                    case "水":
                        weekDay = CommonSearchCondition.WeekDay.Wednesday;
                        break;
                    case "木":
                        weekDay = CommonSearchCondition.WeekDay.Thursday;
                        break;
                    case "金":
                        weekDay = CommonSearchCondition.WeekDay.Friday;
                        break;
                    case "土":
                        weekDay = CommonSearchCondition.WeekDay.Saturday;
                        break;
                    default:
                        break;
                }
            }
            return weekDay;
        }

        /// <summary>
        /// Reverse of the watching-type mapping; null or an unknown label gives All.
        /// </summary>
        protected virtual CommonSearchCondition.IsWatchingType ConvertStringToWatchingType(string strWatchingType)
        {
            CommonSearchCondition.IsWatchingType watchingType = CommonSearchCondition.IsWatchingType.All;
            if (strWatchingType != null)
            {
                switch (strWatchingType)
                {
                    case "すべて":
                        watchingType = CommonSearchCondition.IsWatchingType.All;
                        break;
                    case "視聴済み":
                        watchingType = CommonSearchCondition.IsWatchingType.AfterWatch;
                        break;
                    case "未視聴":
                        watchingType = CommonSearchCondition.IsWatchingType.BeforeWatch;
                        break;
                    default:
                        break;
                }
            }
            return watchingType;
        }

        /// <summary>
        /// Reverse of the protected-type mapping; null or an unknown label gives All.
        /// </summary>
        protected virtual CommonSearchCondition.IsProtectedType ConvertStringToProtectedType(string strProtectedType)
        {
            CommonSearchCondition.IsProtectedType protectedType = CommonSearchCondition.IsProtectedType.All;
            if (strProtectedType != null)
            {
                switch (strProtectedType)
                {
                    case "すべて":
                        protectedType = CommonSearchCondition.IsProtectedType.All;
                        break;
                    case "未保護":
                        protectedType = CommonSearchCondition.IsProtectedType.NotProtected;
                        break;
                    case "保護":
                        protectedType = CommonSearchCondition.IsProtectedType.Protected;
                        break;
                    default:
                        break;
                }
            }
            return protectedType;
        }

        /// <summary>
        /// Reverse of the recording-result mapping; null or an unknown label gives All.
        /// </summary>
        protected virtual CommonSearchCondition.RecordResultType ConvertStringToRecordResultType(string strRecordResultType)
        {
            CommonSearchCondition.RecordResultType recResultType = CommonSearchCondition.RecordResultType.All;
            if (strRecordResultType != null)
            {
                switch (strRecordResultType)
                {
                    case "すべて":
                        recResultType = CommonSearchCondition.RecordResultType.All;
                        break;
                    case "成功":
                        recResultType = CommonSearchCondition.RecordResultType.Success;
                        break;
                    case "中断":
                        recResultType = CommonSearchCondition.RecordResultType.Partial;
                        break;
                    case "中止":
                        recResultType = CommonSearchCondition.RecordResultType.Fail;
                        break;
                    default:
                        break;
                }
            }
            return recResultType;
        }

        /// <summary>
        /// Extracts the service name from an entry built by
        /// CreateDigitalNumberAndServiceNameString. For example "０１２：Sample" gives "Sample". Only
        /// an entry with exactly one full-width colon yields a name. The header entry "すべて" is
        /// returned unchanged, and anything else, including the dashes header, gives an empty
        /// string. The argument must be non-null.
        /// </summary>
        protected string RemoveDigitalNumberString(string strDigitalNumberAndServiceName)
        {
            //「すべて」だった場合はそのまま返す
            if (strDigitalNumberAndServiceName.Equals("すべて") == true)
            {
                return strDigitalNumberAndServiceName;
            }
            string strServiceName = string.Empty;
            //デジタル追加の文字列を削除
            string[] listStr = strDigitalNumberAndServiceName.Split('：');
            if (listStr.Length == 2)
            {
                strServiceName = listStr[1];
            }
            else
            {
                strServiceName = string.Empty;
            }
            return strServiceName;
        }

        /// <summary>
        /// Extracts the channel number from the same entry format. For example "０１２：Sample" gives
        /// "０１２", which is narrowed to "012" and parsed to 12. The header "すべて", a string without
        /// exactly one full-width colon, or a number part that is not 3 characters long all return
        /// uint.MaxValue as the no-channel result.
        /// </summary>
        protected uint RemoveServiceNameAndConvert(string strDigitalNumberAndServiceName)
        {
            uint uDigitalNum = uint.MaxValue;
            //「すべて」だった場合はそのまま返す
            if (strDigitalNumberAndServiceName.Equals("すべて") == true)
            {
                return uDigitalNum;
            }
            string strDigitalNumber = string.Empty;
            //デジタル追加の文字列を削除
            string[] strNameForSearch = strDigitalNumberAndServiceName.Split('：');
            if (strNameForSearch.Length == 2)
            {
                strDigitalNumber = strNameForSearch[0];
                // The length check matches the "000" format used when building entries, so a
                // channel numbered 1000 or more, formatted to four digits, is rejected here.
                if (strDigitalNumber.Length != 3)
                {
                    return uDigitalNum;
                }
            }
            else
            {
                return uDigitalNum;
            }
            // Parsing uses the narrowed text. If narrowing fails, the wide digits are passed on
            // unchanged.
            uDigitalNum = uint.Parse(this.ConvertToNarrowString(strDigitalNumber));
            return uDigitalNum;
        }

        /// <summary>
        /// Formats a channel as its number padded to three digits, converted to wide characters,
        /// then a full-width colon, then the service name. For example number 12 and name "Sample"
        /// give "０１２：Sample". A null channel gives an empty string, and a null name leaves the text
        /// ending at the colon.
        /// </summary>
        protected string CreateDigitalNumberAndServiceNameString(ChannelInfo chInfo)
        {
            StringBuilder strDigitalNumberAndServiceName = new StringBuilder();

            if (chInfo != null)
            {
                string strDigitalNumber = chInfo.DigitalNumber.ToString("000");
                strDigitalNumberAndServiceName.Append(ConvertToWideString(strDigitalNumber));
                strDigitalNumberAndServiceName.Append("：");
                if (chInfo.ServiceName != null)
                {
                    strDigitalNumberAndServiceName.Append(chInfo.ServiceName);
                }
                else
                {
                    strDigitalNumberAndServiceName.Append(string.Empty);
                }
            }
            return strDigitalNumberAndServiceName.ToString();
        }

        /// <summary>
        /// Returns a new list without the empty-string entries, in the original order.
        /// Whitespace-only entries are kept. The input list and its entries must be non-null.
        /// </summary>
        protected List<string> RemoveEmptyStringForList(List<string> list)
        {
            List<string> result = new List<string>();
            foreach (var str in list)
            {
                if (str.Equals(string.Empty) == false)
                {
                    result.Add(str);
                }
            }
            return result;
        }

        protected string m_strNoSelectedSearchKey = "---";

        /// <summary>
        /// Converts wide characters to narrow ones through the Visual Basic StrConv helper with
        /// locale 0. On any exception the error is traced and the original text is returned, so
        /// callers always get a string back.
        /// </summary>
        private string ConvertToNarrowString(string text)
        {
            string strText = text;
            try
            {
                strText = Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Narrow, 0);
            }
            catch (Exception e)
            {
                AppTrace.Error("ConvertToNarow:" + e.Message, "[VM:Search]");
            }
            return strText;
        }

        /// <summary>
        /// Counterpart to ConvertToNarrowString that widens characters. It uses the same error
        /// handling: the failure is traced and the input is returned unchanged.
        /// </summary>
        protected string ConvertToWideString(string text)
        {
            string strText = text;
            try
            {
                strText = Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Wide, 0);
            }
            catch (Exception e)
            {
                AppTrace.Error("ConvertToWide:" + e.Message, "[VM:Search]");
            }
            return strText;
        }

        protected Func<bool> IsUpdatedSearchCondition;
        protected CommonSearchCondition m_previousSearchCondition;
        protected string m_previousSearchKey;
        protected bool m_isSelectedSearchKey;

    }
}
